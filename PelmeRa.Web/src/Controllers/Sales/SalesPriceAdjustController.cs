/*
 * Handles wholesale special-price sheets of type "SA" by overriding the hooks of
 * SheetPageController. List requests become SQL filter text, and the fetched sheets get their
 * effective flag recomputed against today's date. New sheets receive default dates and a branch
 * flag, are validated, and are stamped with a sheet number and operator before the base save runs.
 * Approve and stop are passed to SalesPriceAdjustBiz. Item codes entered on the page are looked up
 * one by one and turned into rows of a detail table, skipping any item already present in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using ZalvoRa.Core;
using GalvaVio.Web;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Sales
{
    public class SalesPriceAdjustController : SheetPageController<SalesPriceAdjust>
    {
        #region 基类抽象方法实现

        protected override string GetFuncId()
        {
            return "0515";
        }

        protected override object OnLoadListPage()
        {
            // The user's SheetQueryDaysBegin is returned under the key OperId and
            // SheetQueryDaysEnd under the key id, exactly as named here.
            string OperId = user.SheetQueryDaysBegin;
            string id = user.SheetQueryDaysEnd;
            return new
            {
                OperId = OperId,
                id = id
            };
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            string Id = obj.Id;
            string OperName = obj.OperName;
            string OperDateFrom = obj.OperDateFrom;
            string OperDateTo = obj.OperDateTo;
            string ApproveFlag = obj.ApproveFlag;
            string EffectFlag = obj.EffectFlag;
          
            // The filter starts as "1 = 1" so that every following helper and hand-written clause
            // can simply append an "and" condition.
            string sqlFilter = "1 = 1";
            SqlUtil.AndQSame(ref sqlFilter, "a.Type", "SA");
            SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(Id));
            SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.DecodeKeyAsStr(OperName));
            // Empty date bounds fall back to 2000-01-01 and to ten years after today, so the date
            // clause is always bounded on both sides.
            DateTime from = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            DateTime to = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
            SqlUtil.AndQSmallDate(ref sqlFilter, "a.OperDate", from.ToString("yyyy-MM-dd"), to.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref sqlFilter,"a.ApproveFlag",BaseUtil.VarToStr(ApproveFlag));
            // Flag "0" selects sheets that have not been stopped and either ended before today or
            // still have an EffectFlag matching "0".
            if (BaseUtil.VarToStr(EffectFlag) == "0")//未生效
            {
                //未停用，并且已超过结束日期或未生效
                sqlFilter += string.Format(" and a.CancelOper is null and(a.EndDate<'{0}' or a.EffectFlag like '{1}')", DateTime.Now.Date, BaseUtil.VarToStr(EffectFlag));
            }
            if (BaseUtil.VarToStr(EffectFlag) == "2")//已停用
            {
                sqlFilter += " and a.CancelOper is not null and a.CancelDate is not null ";
            }
            // Flag "1" requires a stored EffectFlag of 1 and today lying within
            // BeginDate..EndDate, both ends inclusive.
            if (BaseUtil.VarToStr(EffectFlag) == "1")//已生效
            {
                SqlUtil.AndQSame(ref sqlFilter, "a.EffectFlag", BaseUtil.VarToStr(EffectFlag));
                sqlFilter += string.Format(" and a.BeginDate<='{0}' and a.EndDate>='{0}'", DateTime.Now.Date);
            }
            return sqlFilter;
        }

        protected override object OnGetData(EntityParams ps)
        {
            List<SalesPriceAdjust> Data = new List<SalesPriceAdjust>();
            try
            {
                // Each sheet keeps its stored EffectFlag only if it is approved and today falls
                // inside its date range; every other sheet has EffectFlag set to false in the
                // returned objects.
                Data = SalesPriceAdjustBiz.Proxy.ListByParams(ps);
                foreach(SalesPriceAdjust _pro in Data)
                {
                    //判断是否生效
                    if (_pro.ApproveFlag)
                    {
                        if (_pro.EndDate >= DateTime.Now.Date && _pro.BeginDate <= DateTime.Today) continue;   //在有效期内是有效
                    }
                    _pro.EffectFlag = false;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and whatever Data holds at that point is returned, which is
                // an empty list if ListByParams itself threw.
                SysUtil.ExecLog("批发特价单", ex.Message);
            }
            return Data;
        }

        protected override object OnLoadPage(SalesPriceAdjust entity)
        {
            return new
            {
                PromotionType = DictTableBiz.Proxy.GetDict("PromotionType", "1=1")
            };
        }

        protected override void OnNewEntity(SalesPriceAdjust entity)
        {
            entity.BeginDate = DateTime.Now.Date;
            // A new sheet defaults to one month of validity, for example from today's date to the
            // same day next month.
            entity.EndDate = DateTime.Now.AddMonths(1).Date;
            // BranchFlag becomes "1" whenever the operator's branch property is anything other
            // than "0"; OnValidate then demands a BranchId.
            entity.BranchFlag = Sess.User.OperBranchProperty != "0" ? "1" : "0";  //是否指定总部前台经办人的机构
        }

        protected override ObjResult OnValidate(SalesPriceAdjust entity)
        {
            // Status 0 means rejected; each check returns at the first failure with its message,
            // and Status becomes 1 only after all checks pass.
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }
            if ((entity.BranchFlag == "1") && (string.IsNullOrEmpty(entity.BranchId)))
            {
                result.Msg = "请选择指定机构。";
                return result;
            }
            // Equal begin and end dates are accepted, which gives a sheet valid for one day.
            if (entity.BeginDate > entity.EndDate)
            {
                result.Msg = "结束日期不能小于起始日期。";
                return result;
            }

            result.Status = 1;
            return result;
        }

        protected override void OnSaveEntity(SalesPriceAdjust entity)
        {
            // These fields are stamped only on creation, so an edit keeps the original sheet
            // number, operator and date; stamping happens before the base save runs.
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("SA", Sess.User.OrganNo);
                entity.Type = "SA";
                entity.EffectFlag = false;
                entity.OperDate = DateTime.Now;
                entity.OperBranchId = Sess.User.OrganNo;
                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;
            }
            base.OnSaveEntity(entity);
        }

        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();
            SalesPriceAdjustBiz.Proxy.Approve(id, true, Sess.User.ID);
            // Status is set to 1 whenever Approve returns without throwing; its outcome is not
            // otherwise inspected.
            result.Status = 1;
            return result;
        }

        protected override ObjResult OnStop(string id, string cancelReason)
        {
            ObjResult result = new ObjResult { Status = 0 };
            string msg;
            SalesPriceAdjustBiz.Proxy.StopPrice(id, Sess.User.ID, cancelReason, out msg);
            // StopPrice signals failure through a non-empty msg, which is passed back with Status
            // 0.
            if (!string.IsNullOrEmpty(msg))
            {
                result.Msg = msg;
                return result;
            }
            result.Status = 1;
            return result;
        }
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string Id = queryParam.Id;
            string sheetType = param.SheetType;
            // The detail table is created fresh on each call, so duplicate detection only covers
            // the codes within this one request.
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheetType, Id, param);
        }
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            string BranchId = param.BranchId;
            List<string> itemCodes = new List<string>();
            // Entries are split on ';' and anything from the last '$' onward is dropped, so
            // "6901234$2" yields "6901234"; an entry whose only '$' is at position 0 is kept
            // whole.
            foreach (string idEntry in str_item.Split(new char[] { ';' }))
            {
                string itemCode = idEntry.LastIndexOf('$') > 0 ? idEntry.Substring(0, idEntry.LastIndexOf('$')) : idEntry.Trim();
                itemCodes.Add(itemCode);
            }

            List<string> Ids = new List<string>();
            List<string> Barcodes = new List<string>();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < itemCodes.Count; i++)
            {
                string barMessage;
                // A non-empty barMessage means the code could not be resolved; that code is then
                // skipped and no row is added for it.
                ItemProc _pro = ItemBiz.Proxy.ItemByProc("SA", Sess.User.ID, Sess.User.OperBranchId, BranchId, null, null, null, itemCodes[i].Trim(), "0", 0,out barMessage,"","");
                //验证商品是否存在
                if (!string.IsNullOrEmpty(barMessage) && barMessage!="")
                {
                    sb.Append(barMessage);
                    continue;
                }
                //验证当前明细是否有重复商品，如有则不添加新记录
                Ids.Add(_pro.Id);
                Barcodes.Add(_pro.Barcode);
                if (!IsExistProduct(dt, _pro.Id, _pro.Barcode))
                {//若不存在，则添加
                    // New rows default to a special price: flag 0 with the item's sales price as
                    // PromotionPrice and a zero discount.
                    DataRow drProduct = dt.NewRow();
                    drProduct["ItemId"] = _pro.Id;
                    drProduct["Barcode"] = _pro.Barcode;
                    drProduct["ItemName"] = _pro.Name;
                    drProduct["PromotionFlag"] = 0;
                    drProduct["PromotionFlagName"] = "特价"; 
                    drProduct["PromotionPrice"] = _pro.SalesPrice;
                    drProduct["Discount"] = 0;
                    dt.Rows.Add(drProduct);
                }
            }
            
            return new ObjResult { Msg = "", Data = dt };

        }
        protected override void SetCellValue(DataRow dr)
        {
            // Normalizes a row so that "折扣" or "1" becomes discount (flag 1), and any other value,
            // including empty, becomes special price (flag 0).
            if (dr["PromotionFlagName"].ToString() == "折扣" || dr["PromotionFlagName"].ToString() == "1")
            {
                dr["PromotionFlag"] = "1";
                dr["PromotionFlagName"] = "折扣";
            }
            else
            {
                dr["PromotionFlag"] = "0";
                dr["PromotionFlagName"] = "特价";
            }
        }
        protected DataTable GetTable()
        {
            // Columns added by name alone get the default string type, so the numeric values
            // written into them are stored as text.
            return new DataTable
            {
                Columns =
                {
                    "ItemId","Barcode","ItemName","PromotionFlag","PromotionFlagName",
                    "PromotionPrice","Discount"
                }
            };
        }
        /// <summary>
        /// 验证商品是否已存在,这是因为扫描的话，可能会出现二次扫描，这时不用新添加
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="ItemId"></param>
        /// <param name="Barcode"></param>
        /// <returns></returns>
        private Boolean IsExistProduct(DataTable dt, string ItemId,string Barcode)
        {
            bool exists = false;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // A match needs both ItemId and Barcode to be equal; deleted rows are skipped
                    // first, because reading their current values throws.
                    if ((row.RowState != DataRowState.Deleted) && (row["ItemId"].ToString() == ItemId) && (row["Barcode"].ToString() == Barcode))
                    {
                        exists = true;
                        break;
                    }
                }
            }
            return exists;
        }
        #endregion
    }
}
