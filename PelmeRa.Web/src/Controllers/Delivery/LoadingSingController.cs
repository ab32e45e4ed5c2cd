/*
 * A loading-sheet page controller that fills in the hooks of the base sheet page controller. It
 * builds the list-query WHERE clause from a JSON filter, sets operator defaults on new sheets, and
 * checks details and referenced vouchers before saving. It can pull delivery lines into a detail
 * table, either from explicit voucher ids or from every delivery found for a delivery way. On save
 * it assigns a sheet number, and on approve it passes the sheet's voucher list to the business
 * layer.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Delivery;
using PelmeRa.Model;
using PelmeRa.Model.Delivery;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Delivery
{
    /// <summary>
    /// 装车单
    /// </summary>
    public class LoadingSingController : PelmeRa.Web.Controllers.Page.SheetPageController<LoadingSingle>
    {
        protected override string GetFuncId()
        {
            return "0782";
        }


        /// <summary>
        /// Each helper appends an AND clause, so the clause starts as " 1=1 ". A null obj returns
        /// just that. Date keys are only collected inside the loop and applied once afterwards.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string whereSql = " 1=1 ";
            if (obj != null)
            {
                var dateFrom = "";
                var dateTo = "";
              
                foreach (var f in (JObject)obj)
                {
                    if (f.Key == "OperDateFrom")
                    {
                        dateFrom = f.Value.ToString();
                    }
                    else if (f.Key == "OperDateTo")
                    {
                        dateTo = f.Value.ToString();
                    }
                    else if (f.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref whereSql, "a.OperId", BaseUtil.VarToStr(f.Value));
                    }
                    else if (f.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref whereSql, "a.ApproveFlag", BaseUtil.VarToStr(f.Value));
                    }
                    else if (f.Key == "CancelState")
                    {
                        // This reads CancelState from obj rather than from f. "0" keeps rows whose
                        // CancelState is null or '0', "1" keeps all other rows, and any other
                        // value adds no clause.
                        string cancelState = BaseUtil.VarToStr(obj.CancelState);
                        if (cancelState == "0")
                        {
                            whereSql +=
                                " AND ISNULL(A.CancelState, '0') = '0' ";
                        }
                        else if (cancelState == "1")
                        {
                            whereSql +=
                                " AND ISNULL(A.CancelState, '0') <> '0' ";
                        }
                    }
                    else if (Regex.IsMatch(f.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        SqlUtil.AndQDoubleLike(ref whereSql, "a." + f.Key,
                            BaseUtil.VarToStr(f.Value));
                    }
                }

                // A missing or empty bound falls back to 2000-01-01 or to today plus ten years.
                // This means the date clause is added even when no date key was sent. Both bounds
                // are cut to yyyy-MM-dd, so any time part is dropped.
                var fromDate = string.IsNullOrEmpty(dateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(dateFrom);
                var toDate = string.IsNullOrEmpty(dateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(dateTo);
                var fromDay = fromDate.ToString("yyyy-MM-dd");
                var toDay = toDate.ToString("yyyy-MM-dd");
                SqlUtil.AndQSmallDate(ref whereSql, "a.operDate", fromDay, toDay);
            }

            return whereSql;
        }

        protected override object OnLoadPage(LoadingSingle entity)
        {
            return new { HideMoneyFlag = Sess.User.HideDeliveryPriceFlag };
        }

        protected override object OnLoadListPage()
        {
            // The default day range for the list query comes from the current user's settings.
            var hm1 = user.SheetQueryDaysBegin;
            var hm2 = user.SheetQueryDaysEnd;
            return new { hm1, hm2 };
        }
        protected override void OnNewEntity(LoadingSingle entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
        }

        protected override void OnLoadEntity(LoadingSingle entity)
        {
            // Type is filled with names looked up for the ';'-separated ids after the outer commas
            // are trimmed. Then commas become ';'. For example, ",A;B," looks up A and B, and
            // VoucherId becomes ";A;B;".
            if (!string.IsNullOrEmpty(entity.VoucherId))
            {
                entity.Type = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("Delivery", "Type",
                    entity.VoucherId.Trim(',').Split(';'));
                entity.VoucherId = entity.VoucherId.Replace(",", ";");
            }
            
        }

        protected override ObjResult OnValidate(LoadingSingle entity)
        {
            // Lines whose VoucherQty equals zero under Dequal are removed before the count check.
            // A sheet holding only zero-quantity lines therefore fails with the empty-details
            // message and Status 0.
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.VoucherQty, 0)).ToList();
            var result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };
            if (entity.Details.Count == 0)
            {
                result.Msg = "单据明细不能为空！";
                return result;
            }
            // Reference and red-reversal checks run only for new sheets that carry a VoucherId.
            // Edits of existing sheets skip them.
            if (entity.IsNewEntity && !string.IsNullOrEmpty(entity.VoucherId))
            {
                //新增判断原始单据是否已被引用
                var vc = entity.VoucherId.Split(';');
                for (var i = 0; i < vc.Length; i++)
                {
                    // The call gets the entity type name and the whole VoucherId string. A true
                    // result ends validation with Status 0.
                    if (DataBiz<SheetBiz>.Proxy.Check_VoucherSheetUseFlag(entity.GetType().Name, entity.VoucherId, false))
                    {
                        result.Msg = "保存失败：引用的原始单据" + entity.VoucherId + "已经被引用！";
                        return result;
                    }
                }

                var sMsg = string.Empty;
                //校验单据是否已被红冲
                foreach (var LoadingSingleEntry in entity.Details)
                {
                    // Each detail's VoucherId is checked in "Delivery". The first hit stops the
                    // loop, and the message names that voucher.
                    if (DataBiz<SheetBiz>.Proxy.Check_VoucherRedStateFlag("Delivery", LoadingSingleEntry.VoucherId))
                    {
                        sMsg = "保存失败:单据[" + LoadingSingleEntry.VoucherId + "]已被红冲.";
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(sMsg))
                {
                    result.Msg = sMsg;
                    return result;
                }

            }
            // This line is reached only when every check above has passed.
            result.Status = 1;
            return result;
        }

        #region 引入配送单

        [HttpPost]
        public object EnquiryRequestPickNext(LoadingSingle entity)
        {
            // Empty parts are dropped, so ";A;;B;" gives A and B. Status is set to 1 even when the
            // returned table has no rows.
            string[] deliveryId = entity.VoucherId.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            var result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };

            DataTable dt = AddDetailLoadingSingleVoucherId(deliveryId);
            result.Status = 1;

            return new { Ohm = result, entity, dt };
        }

        [HttpPost]
        public object CardNoPickNext(dynamic obj)
        {
            var result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };
            // Starting from the empty layout means a failed lookup still returns the column set.
            DataTable dt = GetTable();
            string deliveryWayId = obj.DeliveryWayId;
                
            var Voucher = "";
            DataTable dtVoucher = EntityBiz<DeliveryMasterBiz, DeliveryMaster>.Proxy.GetDeliveryIdsByWayId(deliveryWayId);
            if (dtVoucher != null && dtVoucher.Rows.Count > 0)
            {
                string[] arrVoucherId = dtVoucher.AsEnumerable().Select(o => o.Field<string>("Id")).ToArray();
                // The ids are joined with ';' and returned under the DeliveryWayId key. This is
                // the same separator the sheet's VoucherId uses. A null or empty result leaves
                // Status 0 with a message.
                Voucher = string.Join(";", arrVoucherId);
                dt = AddDetailLoadingSingleVoucherId(arrVoucherId);
                result.Status = 1;
            }
            else
            {
                result.Msg = "引用失败：此运输路线下没有未装车的配送单。";
            }
            return new { Ohm = result, DeliveryWayId = Voucher, dt };
        }

        /// <summary>
        /// 配送单引用到装车单明细
        /// </summary>
        /// <param name="voucherIds"></param>
        private DataTable AddDetailLoadingSingleVoucherId(string[] voucherIds)
        {
            DataTable dt = GetTable();

            List<string> ids = new List<string>();
            foreach (var Id in voucherIds)
            {
                if (string.IsNullOrEmpty(Id))
                {
                    continue;
                }
                // Each id is wrapped in single quotes with its inner quotes doubled before the
                // list is joined. For example {"A1","O'B"} gives 'A1','O''B'. Empty ids are
                // skipped, so if every id is empty, idList is "".
                ids.Add("'" + Id.Replace("'", "''") + "'");
            }

            var idList = string.Join(",", ids.ToArray());

            DataTable dtDentail = EntityBiz<DeliveryMasterBiz, DeliveryMaster>.Proxy.GetDeliveryEntrysIds(idList);

            var strVolume = EntityBiz<SysSettingBiz, SysSetting>.Proxy.selectVolume();
            var strWeight = EntityBiz<SysSettingBiz, SysSetting>.Proxy.selectWeight();
            if (!string.IsNullOrEmpty(strVolume.Trim()))
            {
                var volume = strVolume.Substring(10, 9);
            }
            if (!string.IsNullOrEmpty(strWeight.Trim()))
            {
                var weight =strWeight.Substring(10, 9);

            }
            
            // Each source row is copied into the GetTable layout, with ActualQty placed in
            // VoucherQty and Memo left unset. A null result returns the empty table.
            if (dtDentail != null)
            {
            
                foreach (DataRow Row in dtDentail.Rows)
                {

                    DataRow dr = dt.NewRow();
                    dr["BranchId"] = Row["BranchId"];
                    dr["BranchName"] = Row["BranchName"];
                    dr["ItemId"] = Row["ItemId"];
                    dr["Barcode"] = Row["Barcode"];
                    dr["ItemName"] = Row["ItemName"];
                    dr["UnitId"] = Row["UnitId"];
                    dr["UnitName"] = Row["UnitName"];
                    dr["Size"] = Row["Size"];
                    dr["VoucherId"] = Row["VoucherId"];
                    dr["VoucherQty"] = Row["ActualQty"];

                    dt.Rows.Add(dr);

                }
            }
            return dt;
        }

        #endregion

        protected override void OnSaveEntity(LoadingSingle entity)
        {
            // The zero-quantity filter from OnValidate is applied again, so the saved details
            // match the checked ones.
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.VoucherQty, 0)).ToList();
            if (entity.IsNewEntity)
            {
                // Only new sheets get a number, taken from GetSheetNo with "DH" and the operator's
                // branch.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("DH", entity.OperBranchId);
                entity.Type = "DH";
            }

            // A null VoucherId is stored as "". Type is set to "DH" on every save, whether the
            // sheet is new or not.
            if (string.IsNullOrEmpty(entity.VoucherId))
            {
                entity.VoucherId = "";
            }

            entity.Type = "DH";
        }


        protected override ObjResult OnApprove(string id)
        {
            var result = new ObjResult();


            // The saved sheet is reloaded, and the ';' characters at the ends of its voucher list
            // are stripped, so ";A;B;" becomes "A;B". That list, the sheet id and the user id go
            // to Approve, and Status is set to 1 after the call returns.
            var loadingSingle = EntityBiz<LoadingSingleBiz, LoadingSingle>.Proxy.Load(id);
            string VoucherId = loadingSingle.VoucherId;

            VoucherId = VoucherId.TrimStart(';');
            VoucherId = VoucherId.TrimEnd(';');

            EntityBiz<LoadingSingleBiz, LoadingSingle>.Proxy.Approve(VoucherId,
            id, true, Sess.User.ID);

            result.Status = 1;
            return result;
        }
        protected DataTable GetTable()
        {
            // Both import actions share this column layout. Adding columns by name alone makes
            // each one a string column.
            var dt = new DataTable()
            {
                Columns =
                {
                    "ItemId",
                    "Barcode",
                    "ItemName",
                    "UnitId",
                    "UnitName",
                    "Size",
                    "VoucherQty",
                    "BranchId",
                    "BranchName",
                    "VoucherId",
                    "Memo"
                }
            };
            return dt;
        }
    }
}
