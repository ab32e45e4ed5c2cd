/*
 * Serves the delivery note sheet pages. It turns a JSON filter into a SQL WHERE fragment for list
 * and total queries, and fills consignee details when a note is loaded. Three posted actions move
 * a note between status codes: ExecSendBegin checks stock and sets "1", ExecSendCancel clears the
 * start stamps, and ExecSendComplete sets "3" once the amounts match. Each move calls
 * StockInTransitOutQty, and notes with an O2O order number also get updateO2OStatus with the
 * kmmicro_ip and kmmicro_port settings. OnGetDataById builds a one-row price table for one item.
 */
using ZalvoRa.Core;
using MireLio.BLL.Shop;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Delivery
{
    using Stock = PelmeRa.Model.Stock;
    /// <summary>
    /// Delivery note sheet controller; the base sheet page controller calls the protected overrides
    /// below.
    /// </summary>
    public class DeliveryNoteController : Page.SheetPageController<DeliveryNote>
    {

        protected override string GetFuncId()
        {
            return "0710";
        }

        /// <summary>
        /// Builds the WHERE fragment from the posted filter object. It starts from " 1=1 " so that
        /// each clause can be appended with AND. With a null filter the fragment stays " 1=1 " and
        /// no date range is added.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string sqlfilter = " 1=1 ";
            if (obj != null)
            {
                // The filter arrives as a JObject, and each property is one filter field keyed by
                // name.
                var jObj = (JObject)obj;
                // Dates are collected during the loop and applied once after it, so the date range
                // clause is added even when neither date key is sent.
                string qDateFrom = "";
                string qDateTo = "";
                foreach (var filterField in jObj)
                {
                    if (!string.IsNullOrEmpty(filterField.Key))
                    {
                        if (filterField.Key == "OperDateFrom")
                        {
                            qDateFrom = filterField.Value.ToString();

                           
                        }
                        else if (filterField.Key == "OperDateTo")
                        {
                            qDateTo = filterField.Value.ToString();
                        }
                        else if (filterField.Key == "Id")
                        {
                            SqlUtil.AndQDoubleLike(ref sqlfilter, "a.Id", BaseUtil.VarToStr(filterField.Value.ToString()));
                        }
                        else if (filterField.Key == "VoucherId")
                        {
                            SqlUtil.AndQDoubleLike(ref sqlfilter, "a.VoucherId", BaseUtil.VarToStr(filterField.Value.ToString()));
                        }
                        else if (filterField.Key == "BranchId")
                        {
                            // Branch values are passed through DecodeKeyAsStr before
                            // AndOneOrManySql appends the clause for the branch column.
                            SqlUtil.AndOneOrManySql(ref sqlfilter, "a.BranchId", BaseUtil.DecodeKeyAsStr(filterField.Value.ToString()));
                        }
                        else if (filterField.Key == "DCBranchId")
                        {
                            SqlUtil.AndOneOrManySql(ref sqlfilter, "a.DCBranchId", BaseUtil.DecodeKeyAsStr(filterField.Value.ToString()));
                        }
                        else if (filterField.Key == "Consignee")
                        {
                            // Consignee, mobile and O2O order number live on the tables aliased
                            // retailCustomer and retail, so they are written by hand as
                            // contains-matches. Single quotes are doubled to keep the SQL literal
                            // closed, and an empty value adds no clause.
                            if (filterField.Value.ToString().Length > 0)
                            {
                                sqlfilter += " AND retailCustomer.Consignee LIKE '%" + filterField.Value.ToString().Replace("'", "''") + "%' ";
                            }
                        }
                        else if (filterField.Key == "ConMobile")
                        {
                            if (filterField.Value.ToString().Length > 0)
                            {
                                sqlfilter += " AND retailCustomer.ConMobile LIKE  '%" + filterField.Value.ToString().Replace("'", "''") + "%' ";
                            }
                        }
                        else if (filterField.Key == "O2oOrderno")
                        {
                            if (filterField.Value.ToString().Length > 0)
                            {
                                sqlfilter += " AND retail.O2oOrderno LIKE '%" + filterField.Value.ToString().Replace("'", "''") + "%' ";
                            }
                        }
                        else if (filterField.Key == "Status")
                        {
                            // Status uses AndQSame, so it is an exact match rather than the
                            // like-match used for the id fields.
                            SqlUtil.AndQSame(ref sqlfilter, "a.Status", BaseUtil.VarToStr(filterField.Value.ToString()));
                        }
                        else if (filterField.Key.All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
                        {
                            SqlUtil.AndQDoubleLike(ref sqlfilter, "a." + filterField.Key, BaseUtil.VarToStr(filterField.Value));
                        }
                    }
                }
                // Missing dates widen the range: no OperDateFrom means 2000-01-01, and no
                // OperDateTo means today plus ten years. Both ends are formatted as yyyy-MM-dd
                // before the clause is added.
                DateTime qBeginDate = string.IsNullOrEmpty(qDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(qDateFrom);
                DateTime qEndDate = string.IsNullOrEmpty(qDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(qDateTo);
                SqlUtil.AndQSmallDate(ref sqlfilter, "a.operDate", qBeginDate.ToString("yyyy-MM-dd"), qEndDate.ToString("yyyy-MM-dd"));
            }
            return sqlfilter;
        }

        protected override dynamic OnGetData(EntityParams pm)
        {
            // Passes the literal "DA", the current user id and the filter built by OnSqlFilter.
            // OnGetTotalData sends the same arguments, so the totals cover the same rows as the
            // list.
            return EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.ListBySqlParams(pm.PagerInfo, BaseUtil.VarToStr(pm.FieldName), BaseUtil.VarToStr(pm.FieldValue), "DA", Sess.User.ID, pm.SqlFilter);
        }
        protected override dynamic OnGetTotalData(EntityParams pm, dynamic resultList)
        {
            return EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.OnGetTotalData(pm.PagerInfo, BaseUtil.VarToStr(pm.FieldName), BaseUtil.VarToStr(pm.FieldValue), "DA", Sess.User.ID, pm.SqlFilter);
        }


        protected override dynamic OnLoadListPage()
        {
            // Seeds the list page's query date range from the user's SheetQueryDaysBegin and
            // SheetQueryDaysEnd values.
            return new { qBeginDate = user.SheetQueryDaysBegin, qEndDate = user.SheetQueryDaysEnd };
        }

        protected override PowerItem GetLoadPower()
        {
            // Starts from the base rights and overrides them, so this page allows editing notes
            // but not inserting, deleting or approving them.
            PowerItem power = base.GetLoadPower();
            power.CanInsert = false;
            power.CanUpdate = true;
            power.CanDelete = false;
            power.CanApprove = false;
            return power;
        }

        protected override void OnNewEntity(DeliveryNote entity)
        {
            // A new note is stamped with the current time and the logged-in user as its operator.
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
        }

        protected override void OnLoadEntity(DeliveryNote entity)
        {
            // Consignee fields are read from the retail customer rows whose SheetId equals the
            // note's VoucherId. With several rows the loop leaves the last row's values; with no
            // rows the fields keep their loaded values.
            string voucherId = entity.VoucherId;
            EntityParams pm = new EntityParams();
            pm.SqlFilter = " a.SheetId=" + SqlUtil.GetSQLValue(voucherId);
            List<RetailCustomer> retailCustomerlist = EntityBiz<RetailCustomerBiz, RetailCustomer>.Proxy.ListByParams(pm);
            if ((retailCustomerlist != null) && (retailCustomerlist.Count > 0))
            {
                foreach (RetailCustomer rc in retailCustomerlist)
                {
                    entity.Consignee = rc.Consignee;
                    entity.ConMobile = rc.ConMobile;
                    entity.ConAddr = rc.ConAddr;
                }
            }

        }
        protected override void OnSaveEntity(DeliveryNote entity)
        {
            // Lines whose ActualQty is zero by Dequal are dropped before anything else runs, so
            // only delivered quantities reach the stock calls below.
            entity.Details = entity.Details.Where(t => !t.ActualQty.Dequal(0)).ToList();
            SysSetting ipAddr = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("kmmicro_ip");
            SysSetting port = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("kmmicro_port");
            string ip = "";
            string strPort = "";
            // The O2O endpoint values are taken only when both settings exist. Otherwise ip and
            // port stay empty strings and are still passed to updateO2OStatus.
            if (ipAddr != null && port != null)
            {
                ip = ipAddr.Value;
                strPort = port.Value;
            }
            // Saving with status "3" completes the delivery like ExecSendComplete, but without its
            // amount checks. It stamps the second operator, makes the delivery person the payee,
            // releases in-transit stock with "SendCancel", then calls DeliveryNoteDone.
            if (entity.Status == "3")//审核
            {
                entity.OperId2 = Sess.User.ID;
                entity.OperName2 = Sess.User.Name;
                entity.OperDate2 = DateTime.Now;
                entity.Payee = entity.DeliveryOper;
                EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.StockInTransitOutQty("SendCancel", entity);
                bool done=EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.DeliveryNoteDone(entity.Id, entity.SheetAmt, Sess.User.ID, Sess.User.OperBranchId, entity);
                // Only when DeliveryNoteDone returns true is an O2O order sent state "2" with pay
                // flag "1".
                if (done == true)
                {
                    if (!string.IsNullOrEmpty(entity.O2oOrderno))
                    {
                        EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.updateO2OStatus(entity.O2oOrderno, "2", "1", ip, strPort);
                    }
                }
            }
        }
        /// <summary>
        /// Sets a message for status "1", "2" or "3", and any other status leaves it empty. Status
        /// is set to 1 in every case.
        /// </summary>
        protected override ObjResult OnValidate(DeliveryNote entity)
        {
            ObjResult result = new ObjResult() { Msg = "", Status = 0 };
            if (entity.Status == "1")
            {
                result.Msg = "已开始送货。";
            }
            else if (entity.Status == "2")
            {
                result.Msg = "已取消送货。";
            }
            else if (entity.Status == "3")
            {
                result.Msg = "送货已完成。";
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Cancels a started delivery. It clears the delivery person and the first-operator stamps,
        /// using the date of DateTime.MinValue as the cleared OperDate1. It saves the note, then
        /// calls StockInTransitOutQty with "SendCancel".
        /// </summary>
        [HttpPost]
        public ObjResult ExecSendCancel(DeliveryNote entity)
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };


            SysSetting ipAddr = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("kmmicro_ip");
            SysSetting port = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("kmmicro_port");
            string ip = "";
            string strPort = "";
            if(ipAddr != null && port != null)
            {
                ip = ipAddr.Value;
                strPort = port.Value;
            }

            entity.OperId1 = "";
            entity.OperName1 = "";
            entity.OperDate1 = BaseUtil.VarToDate(DateTime.MinValue.ToString("yyyy-MM-dd"));
            entity.DeliveryOper = "";
            entity.DeliveryName = "";
            EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.Update(entity);
            EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.StockInTransitOutQty("SendCancel", entity);
            // The pay flag is "1" when the received amount is zero by Dequal and "0" otherwise. An
            // O2O order is then sent state "0" with that flag.
            string  payFlag = entity.ReceivalAmt.Dequal(0) ? "1" : "0";
           
            //修改网单的状态
            if (!string.IsNullOrEmpty(entity.O2oOrderno))
            {
                EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.updateO2OStatus(entity.O2oOrderno, "0", payFlag, ip, strPort);
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Starts a delivery. Checks run in order, and the first failure returns Status 0 with its
        /// message: no delivery person, an O2O order number, or no distribution branch.
        /// </summary>
        [HttpPost]
        public ObjResult ExecSendBegin(DeliveryNote entity)
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            if (entity.DeliveryOper == null || entity.DeliveryOper == "")
            {
                result.Msg = "送货人不能为空";
                return result;
            }
            if (!string.IsNullOrEmpty(entity.O2oOrderno))
            {
                result.Msg = "网单请在前台操作。";
                return result;
            }
            if (string.IsNullOrEmpty(entity.DCBranchId))
            {
                result.Msg = "配送中心不能为空。";
                return result;
            }
            // Only vouchers whose trimmed id is longer than 18 characters are checked;
            // checkOnDelivery above zero means a refund request exists, and the start is refused.
            if (entity.VoucherId.Trim().Length > 18)
            {
                if (BaseInfoServ.checkOnDelivery(entity.VoucherId) > 0)
                {
                    result.Msg = "线上送货单存在对应的退款申请，不能更新状态。";
                    return result;
                }
            }

            string dcBranchId = entity.DCBranchId;
            // GetOther on the distribution branch picks the stock rule. "1" warns, "2" blocks, and
            // "3" defers to the System_Stock_NegativeAlert setting; any other value skips the
            // stock checks.
            if (DataBiz<MiscBiz>.Proxy.GetOther(dcBranchId) == "1")
            {
                foreach (DeliveryNoteEntry d in entity.Details)
                {
                    var item = EntityBiz<ItemBiz, Item>.Proxy.Load(d.ItemId);
                    if (item.StockFlag)
                    {

                        // Only items with StockFlag set are checked. A missing stock row counts as
                        // zero, and zero or negative stock is short even for a zero line. For
                        // example, stock 5 against ActualQty 6 is short, while stock 6 against 6
                        // is not.
                        double stockqty = 0.0;
                        Stock stock = EntityBiz<StockBiz, Stock>.Proxy.LoadByItemBranch(d.ItemId, entity.DCBranchId);
                        if (stock != null)
                        {
                            stockqty = (double)stock.StockQty;
                        }
                        if (stockqty <= 0 || stockqty < d.ActualQty)
                        {
                            // Warning mode keeps going through every line, so the message left in
                            // the result names the last short item, and the start still goes
                            // ahead.
                            result.Status = 2;
                            result.Msg = "商品[" + d.ItemId + "]" + d.ItemName + "系统库存不足。";
                        }
                    }
                     
                }
            }
            else if (DataBiz<MiscBiz>.Proxy.GetOther(dcBranchId) == "2")
            {
                foreach (DeliveryNoteEntry d in entity.Details)
                {
                    var item = EntityBiz<ItemBiz, Item>.Proxy.Load(d.ItemId);
                    if (item.StockFlag)
                    {
                        double stockqty = 0.0;
                        Stock stock = new Stock();
                        stock = EntityBiz<StockBiz, Stock>.Proxy.LoadByItemBranch(d.ItemId, entity.DCBranchId);
                        if (stock != null)
                        {
                            stockqty = (double)stock.StockQty;
                        }

                        if (stockqty <= 0 || stockqty < d.ActualQty)
                        {
                            // Blocking mode returns Status 0 at the first short item, before any
                            // field of the note is changed or saved.
                            result.Msg = "商品[" + d.ItemId + "]" + d.ItemName + "系统库存不足，不允许送货。";
                            return result;
                        }
                    }
                }
            }
            else if (DataBiz<MiscBiz>.Proxy.GetOther(dcBranchId) == "3")
            {
                // Reads the setting by key and the user's organ number. Value "1" behaves like
                // warning mode, "2" like blocking mode, and any other value checks nothing.
                SysSetting ns = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Stock_NegativeAlert", Sess.User.OrganNo);

                if (ns.Value == "1" || ns.Value == "2")
                {
                    foreach (DeliveryNoteEntry d in entity.Details)
                    {
                        var item = EntityBiz<ItemBiz, Item>.Proxy.Load(d.ItemId);
                        if (item.StockFlag)
                        {
                            double stockqty = 0.0;
                            Stock stock = new Stock();
                            stock = EntityBiz<StockBiz, Stock>.Proxy.LoadByItemBranch(d.ItemId, entity.DCBranchId);
                            if (stock != null)
                            {
                                stockqty = (double)stock.StockQty;
                            }

                            if (ns.Value == "1")
                            {
                                if (stockqty <= 0 || stockqty < d.ActualQty)
                                {
                                    result.Status = 2;
                                    result.Msg = "商品[" + d.ItemId + "]" + d.ItemName + "系统库存不足。";
                                }
                            }
                            if (ns.Value == "2")
                            {
                                if (stockqty <= 0 || stockqty < d.ActualQty)
                                {
                                    result.Msg = "商品[" + d.ItemId + "]" + d.ItemName + "系统库存不足，不允许送货。";
                                    return result;
                                }
                            }
                        }
                    }
                }
            }
            // Stamps the first operator, trims the express company and sheet ids, and sets status
            // "1". It then saves the note and writes consignee, mobile, address, send date and
            // memo by voucher id through getUpdate. Finally it adds the in-transit quantity with
            // "SendBegin".
            entity.OperId1 = Sess.User.ID;
            entity.OperName1 = Sess.User.Name;
            entity.OperDate1 = DateTime.Now;
            if (!string.IsNullOrWhiteSpace(entity.ExpressCompanyId))
            {
                entity.ExpressCompanyId = entity.ExpressCompanyId.Trim();
            }
            if (!string.IsNullOrWhiteSpace(entity.ExpressSheetId))
            {
                entity.ExpressSheetId = entity.ExpressSheetId.Trim();
            }
            entity.Status = "1";
            string  payFlag = entity.ReceivalAmt.Dequal(0) ? "1" : "0";
            EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.Update(entity);
            EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.getUpdate(entity.Consignee,entity.ConMobile,entity.ConAddr,entity.SendDate,entity.VoucherId,entity.Memo);
            EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.StockInTransitOutQty("SendBegin", entity);
            if (!string.IsNullOrEmpty(entity.O2oOrderno))
            {
                SysSetting ipAddr = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("kmmicro_ip");
                SysSetting port = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("kmmicro_port");
                string ip = "";
                string strPort = "";
                if (ipAddr != null && port != null)
                {
                    ip = ipAddr.Value;
                    strPort = port.Value;
                }
                EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.updateO2OStatus(entity.O2oOrderno, "1", payFlag, ip, strPort);
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Completes a delivery after checks in order: a delivery person is set, there is no O2O
        /// order number, and the note is not already status "3". The received amount must also
        /// equal the sheet amount. A failed amount check sets the posted entity's Status back to
        /// "1" before returning Status 0.
        /// </summary>
        [HttpPost]
        public ObjResult ExecSendComplete(DeliveryNote entity)
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };

            if (entity.DeliveryOper == null || entity.DeliveryOper == "")
            {
                result.Msg = "请选择送货人";
                return result;
            }
            if (!string.IsNullOrEmpty(entity.O2oOrderno))
            {
                result.Msg = "网单请在前台操作。";
                return result;
            }
            if (entity.Status == "3")
            {
                result.Msg = "送货单已送货。";
                return result;
            }
            // Together these checks demand an exact match. With SheetAmt 100, a ReceivalAmt of 100
            // passes while 90 or 110 is rejected. With SheetAmt 0, any positive receipt is
            // rejected.
            if (entity.SheetAmt.Dequal(0) && entity.ReceivalAmt > 0)
            {
                result.Msg = "收款金额不能为空";
                entity.Status = "1";
                return result;
            }
            if (entity.SheetAmt < entity.ReceivalAmt)
            {
                result.Msg = "收款金额不能小于待付金额";
                entity.Status = "1";
                return result;
            }
            if (entity.SheetAmt > entity.ReceivalAmt)
            {
                result.Msg = "收款金额不能大于待付金额";
                entity.Status = "1";
                return result;
            }
            entity.OperId2 = Sess.User.ID;
            entity.OperName2 = Sess.User.Name;
            entity.OperDate2 = DateTime.Now;
            entity.Payee = entity.DeliveryOper;
            entity.Status = "3";
            string id = entity.Id;
            //更新在途，库存;
            EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.StockInTransitOutQty("SendCancel", entity);
            bool done=EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.DeliveryNoteDone(id, entity.SheetAmt, Sess.User.ID, Sess.User.OperBranchId, entity);
            // A false result from DeliveryNoteDone is reported as already completed, and the
            // method still returns Status 1.
            if (done == true)
            {
                entity.Status = "3";
                if (!string.IsNullOrEmpty(entity.O2oOrderno))
                {
                    SysSetting ipAddr = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("kmmicro_ip");
                    SysSetting port = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("kmmicro_port");
                    string ip = "";
                    string strPort = "";
                    if (ipAddr != null && port != null)
                    {
                        ip = ipAddr.Value;
                        strPort = port.Value;
                    }
                    EntityBiz<DeliveryNoteBiz, DeliveryNote>.Proxy.updateO2OStatus(entity.O2oOrderno.Trim(), "2", "1", ip, strPort);

                }
                result.Msg = "送货完成。";
            }
            else
            {
                result.Msg = "送货单已送货完成。";

            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Item lookup for the detail grid: builds the empty price table, then fills one row for
        /// the id given in queryParam.
        /// </summary>
        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            return dt = GetItemBySheetType(dt, sheetType, id, param);
        }

        protected override Type DoGetEntityType()
        {
             return base.DoGetEntityType();
        }


        /// <summary>
        /// Fetches the item through ItemByProc with "DA", the user and the operating branch, with
        /// id among fixed arguments. Any text returned in info is thrown as a SheetExceptions, and
        /// no row is added.
        /// </summary>
        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            String itemId = param.ItemId;
            DataRow dr = dt.NewRow(); //新建一行
            string info;
            ItemProc item = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("DA", Sess.User.ID, Sess.User.OperBranchId, "", null, "", null, id, "0", 0, out info, "", "");
            if (!string.IsNullOrEmpty(info) && info != "")
            {
                throw new SheetExceptions(info);
            }
            // Old and new columns get the same current price, so the row starts with no price
            // change and RetailPriceRate 0. FlowId, SheetId, Sequence and the VipPrice4 and
            // VipPrice5 columns are left unset.
            dr["ItemId"] = item.Id;
            dr["Barcode"] = item.Barcode;
            dr["ItemName"] = item.Name;
            dr["UnitId"] = item.UnitId;
            dr["UnitName"] = item.UnitName;
            dr["Size"] = item.Size;
            dr["OldPurchasePrice"] = item.PurchasePrice;
            dr["OldRetailPrice"] = item.RetailPrice;
            dr["OldDeliveryPrice"] = item.DeliveryPrice;
            dr["OldVipPrice"] = item.VipPrice;
            dr["NewPurchasePrice"] = item.PurchasePrice;
            dr["NewRetailPrice"] = item.RetailPrice;
            dr["NewDeliveryPrice"] = item.DeliveryPrice;
            dr["OldSalesPrice"] = item.SalesPrice;
            dr["NewSalesPrice"] = item.SalesPrice;
            dr["NewVipPrice"] = item.VipPrice;
            dr["OldVipPrice2"] = item.VipPrice2;
            dr["NewVipPrice2"] = item.VipPrice2;
            dr["OldVipPrice3"] = item.VipPrice3;
            dr["NewVipPrice3"] = item.VipPrice3;
            dr["RetailPriceRate"] = 0;
            dt.Rows.Add(dr);//添加到DataTable中
            return dt;
            
        }
        /// <summary>
        /// Columns are added by name only, so each one is a string column, and prices stored into
        /// them are converted to text.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable dt = new DataTable
            {
                Columns = { "FlowId", "SheetId", "Sequence", "ItemId", "ItemName", "Barcode", "UnitId", "UnitName", "Size", "OldPurchasePrice", "NewPurchasePrice", "OldSalesPrice", "NewSalesPrice", "OldRetailPrice", "NewRetailPrice", "OldVipPrice", "NewVipPrice", "OldDeliveryPrice", "NewDeliveryPrice", 
                            "OldVipPrice2"
            ,"NewVipPrice2","OldVipPrice3","NewVipPrice3","OldVipPrice4","NewVipPrice4","OldVipPrice5" ,"RetailPriceRate","NewVipPrice5"}
            };//添加表头
            return dt;
        }


    }
}
