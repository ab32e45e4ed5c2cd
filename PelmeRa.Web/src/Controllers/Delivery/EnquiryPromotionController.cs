/*
 * Drives the enquiry promotion sheet page by overriding hooks of SheetPageController. It builds
 * the SQL filter for list queries, fills defaults on new sheets, derives a display status on load,
 * validates and normalizes sheets before saving, and hands approve and stop actions to
 * EnquiryPromotionBiz. Item entry works separately. OnGetDataById parses an id string, loads each
 * item through ItemBiz, and appends qualifying items as rows to a fresh table from GetTable. It
 * returns that table with a message listing any input that matched no item id or barcode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GalvaVio.Web;
using PelmeRa.Bll;
using PelmeRa.Model;
using Quanerel.Core;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Aspose.Cells;
using System.Data;
using TellaVan.Model;

namespace PelmeRa.Web.Controllers.Delivery
{
    public class EnquiryPromotionController : SheetPageController<EnquiryPromotion>
    {
        protected override string GetFuncId()
        {
            return "0792";
        }

        /// <summary>
        /// Starts from the always-true " 1 = 1 " so every later filter can be appended as " and
        /// ...". A dateType of "1" filters the range on BeginDate; any other value, including the
        /// default "0", filters on operDate. A missing start defaults to 2000-01-01 and a missing
        /// end to ten years from today, so an empty form still gives a bounded range.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            var sql = " 1 = 1 ";

            var dateType = "0";
            if (BaseUtil.VarToStr(obj.dateType) != "")
            {
                dateType = BaseUtil.VarToStr(obj.dateType);
            }

            var operDateFrom = BaseUtil.VarToStr(obj.OperDateFrom);
            var operDateTo = BaseUtil.VarToStr(obj.OperDateTo);

            var beginOperDate = string.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
            var endOperDate = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);

            if (dateType == "1")
            {
                SqlUtil.AndQSmallDate(ref sql, "isnull(a.BeginDate,'')", beginOperDate.ToString("yyyy-MM-dd"), endOperDate.ToString("yyyy-MM-dd"));
            }
            else
            {
                SqlUtil.AndQSmallDate(ref sql, "a.operDate", beginOperDate.ToString("yyyy-MM-dd"), endOperDate.ToString("yyyy-MM-dd"));
            }

            SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(obj.Id));
            SqlUtil.AndQDoubleLike(ref sql, "a.Name", BaseUtil.VarToStr(obj.Name));
            SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.VarToStr(obj.OperId));
            SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));

            // Keeps only sheets with at least one EnquiryPromotionEntry row for that ItemId.
            // Single quotes are doubled so the value stays inside its SQL string literal.
            if (BaseUtil.VarToStr(obj.ItemId) != "")
            {
                sql += " and a.Id in(SELECT SheetId FROM EnquiryPromotionEntry where ItemId='" + BaseUtil.VarToStr(obj.ItemId).Replace("'", "''") + "')";
            }

            // EffectFlag picks a lifecycle bucket measured against today. "0" is not yet
            // effective: unapproved, or beginning after today. "2" is ended: cancelled, or EndDate
            // at 23:59:59 is before today. "1" is in force: approved, not cancelled, already begun
            // and not past EndDate's last second. Any other value adds no condition.
            if (BaseUtil.VarToStr(obj.EffectFlag) == "0")
            {
                sql += string.Format(" and (Isnull(a.ApproveFlag,'0') = '0' or a.BeginDate>'{0}')", DateTime.Now.Date);
            }

            if (BaseUtil.VarToStr(obj.EffectFlag) == "2")
            {
                sql += string.Format(" and ((a.CancelOper is not null and a.CancelDate is not null) or CONVERT(Datetime,(CONVERT(varchar(100), a.EndDate,23) +' 23:59:59'),120)<'{0}')", DateTime.Now.Date);
            }

            if (BaseUtil.VarToStr(obj.EffectFlag) == "1")
            {
                sql += string.Format(" and (Isnull(a.ApproveFlag,'0') = '1' and a.CancelDate is null and a.BeginDate<='{0}' and CONVERT(Datetime,(CONVERT(varchar(100), a.EndDate,23) +' 23:59:59'),120)>='{0}')", DateTime.Now.Date);
            }
            return sql;
        }

        protected override dynamic OnLoadListPage()
        {
            // The list page's default date range comes from the user's configured query days.
            var beginDate = user.SheetQueryDaysBegin;
            var endDate = user.SheetQueryDaysEnd;

            return new
            {
                SheetQueryDaysBegin = beginDate,
                SheetQueryDaysEnd = endDate
            };
        }

        protected override dynamic OnLoadPage(EnquiryPromotion entity)
        {
            return new { };
        }

        /// <summary>
        /// New sheets run for one month from now and carry the current operator. BranchFlag is "0"
        /// only when OperBranchProperty is "0" and ParticularGrantFlag isn't "1". Otherwise it is
        /// "1", and OnValidate then requires a BranchId.
        /// </summary>
        protected override void OnNewEntity(EnquiryPromotion entity)
        {
            entity.BeginDate = DateTime.Now;
            entity.EndDate = DateTime.Now.AddMonths(1);
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;

            entity.BranchFlag = Sess.User.OperBranchProperty == "0" ? "0" : "1";
            if (Sess.User.ParticularGrantFlag == "1")
            {
                entity.BranchFlag = "1";
            }
        }
        /// <summary>
        /// Checks run in this order, so a cancelled sheet gets the cancelled label even if it has
        /// also expired. An unapproved sheet gets the same label as an approved one whose BeginDate
        /// is still in the future.
        /// </summary>
        protected override void OnLoadEntity(EnquiryPromotion entity)
        {
            if (entity.ApproveFlag)
            {
                if (!string.IsNullOrEmpty(entity.CancelOper) && entity.CancelDate != null)
                {
                    entity.TsStatus = "已终止";
                }
                else if (entity.BeginDate > DateTime.Now.Date)
                {
                    entity.TsStatus = "未生效";
                }
                else if (entity.EndDate < DateTime.Now.Date)
                {
                    entity.TsStatus = "已过期";
                }
                else
                {
                    entity.TsStatus = "已生效";
                }
            }
            else
            {
                entity.TsStatus = "未生效";
            }
        }
        /// <summary>
        /// Returns at the first failing check with Status 0 and a message. Status becomes 1 only
        /// when the name and memo both pass WebUI.LenValidate at 500, and a branch-restricted sheet
        /// (BranchFlag "1") names a BranchId.
        /// </summary>
        protected override ObjResult OnValidate(EnquiryPromotion entity)
        {
            var result = new ObjResult { Status = 0, Msg = "" };

            if (!WebUI.LenValidate(entity.Name, 500))
            {
                result.Msg = "活动名称不能超过500位字符（250个汉字）。";
                return result;
            }

            if (!WebUI.LenValidate(entity.Memo, 500))
            {
                result.Msg = "备注长度不能超过500位字符（250个汉字）。";
                return result;
            }

            if (entity.BranchFlag == "1" && string.IsNullOrEmpty(entity.BranchId))
            {
                result.Msg = "请选择指定机构。";
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// A new sheet gets its number from MiscBiz.Proxy.GetSheetNo for prefix "YA" and the user's
        /// organ, and starts with PromotionFlag "0" and EffectFlag false.
        /// </summary>
        protected override void OnSaveEntity(EnquiryPromotion entity)
        {
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("YA", Sess.User.OrganNo);
                entity.Type = "YA";
                entity.PromotionFlag = "0";
                entity.EffectFlag = false;
            }

            // BranchId is kept as a semicolon-terminated list. Trailing semicolons are trimmed and
            // exactly one is added, so "B01;B02;;" becomes "B01;B02;".
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                entity.BranchId = entity.BranchId.TrimEnd(';') + ";";
            }
        }


        protected override ObjResult OnApprove(string id)
        {
            var result = new ObjResult();

            // Status is set to 1 before Approve runs, and nothing returned from the call changes
            // it.
            result.Status = 1;

            EnquiryPromotionBiz.Proxy.Approve(id, true, Sess.User.ID);

            return result;
        }

        protected override ObjResult OnStop(string id, string cancelReason)
        {
            var result = new ObjResult { Status = 0, Msg = "" };

            var error = "";

            // OrderStop reports failure through the ref error string. An empty string counts as
            // success, and any text becomes the message.
            EnquiryPromotionBiz.Proxy.OrderStop(id, Sess.User.ID, cancelReason, ref error);

            if (string.IsNullOrEmpty(error))
            {
                result.Status = 1;
            }
            else
            {
                result.Msg = error;
            }

            return result;
        }

        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            var id = BaseUtil.VarToStr(queryParam.Id);
            var sheetType = BaseUtil.VarToStr(param.SheetType);

            // A fresh table is built on every call, so duplicates are only filtered within one
            // request's id list.
            var dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);
        }

        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            var msg = "";
            var addItemList = new List<string>();//添加商品
            var itemQtyList = new List<double>();//数量
            // Quotes and parentheses are removed and semicolons become commas, so either separator
            // works. If a '#' appears anywhere, each token's id is the text before '#', and its
            // quantity follows the '$' in the part after '#'. For example, "A1#x$3,B2" gives ids
            // A1 and B2 with quantities 3 and 0.
            id = id.Replace("'", "").Replace("(", "").Replace(")", "").Replace(";", ",");
            string itemIds = "";
            if (id.Contains("#"))
            {
                var tempItemIds = id.Split(',');
                for (int i = 0; i < tempItemIds.Length; i++)
                {
                    var idParts = tempItemIds[i].Split('#');

                    itemIds += idParts[0] + ",";
                    addItemList.Add(idParts[0]);

                    double itemQty = 0;
                    // A quantity that doesn't parse stays 0, the value TryParse sets on failure.
                    if (idParts.Length > 1 && idParts[1].Contains("$"))
                    {
                        double.TryParse(idParts[1].Split('$')[1], out itemQty);
                    }
                    itemQtyList.Add(itemQty);
                }
            }
            else
            {
                // Without any '#', each token is id$qty. For example, "A1$2.5" gives id A1 with
                // quantity 2.5, and a bare id gets quantity 0.
                var tempItemIds = id.Split(',');
                for (int i = 0; i < tempItemIds.Length; i++)
                {
                    itemIds += tempItemIds[i].Split('$')[0] + ",";
                    addItemList.Add(tempItemIds[i].Split('$')[0]);

                    double itemQty = 0;
                    if (tempItemIds[i].Contains("$"))
                    {
                        double.TryParse(tempItemIds[i].Split('$')[1], out itemQty);
                    }
                    itemQtyList.Add(itemQty);
                }
            }

            // Drops empty pieces, such as the one left by the trailing comma added in the loops
            // above.
            var itemIdList = itemIds.Split(',').Where(t => BaseUtil.VarToStr(t).Length > 0);
            var existedItemIds = new List<string>();
            var existedItemBarcodes = new List<string>();
            // addItemList and itemQtyList share indexes, so itemQtyList[i] is the quantity entered
            // for addItemList[i]. Both the loaded Id and Barcode are recorded, so an input that
            // matches either one counts as found.
            for (int i = 0; i < addItemList.Count; i++)
            {
                var item = ItemBiz.Proxy.Load(addItemList[i]);
                existedItemIds.Add(item.Id);
                existedItemBarcodes.Add(item.Barcode);
                // Only a stock item that is not a bulk item, has no ParentId and is not already a
                // live row gets added. Items that load but fail these tests are skipped without a
                // message.
                if (!IsExistProduct(dt, item.Id) && string.IsNullOrEmpty(item.ParentId) && !item.BulkItemFlag && item.StockFlag)
                {
                    var row = dt.NewRow();

                    row["ItemId"] = item.Id;
                    row["Barcode"] = item.Barcode;
                    row["ItemName"] = item.Name;
                    row["UnitId"] = item.UnitId;
                    row["UnitName"] = item.UnitName;
                    row["Size"] = item.Size;
                    row["RetailPrice"] = item.RetailPrice;
                    row["PurchasePrice"] = item.PurchasePrice;
                    row["ActualQty"] = itemQtyList[i];
                    // ThresholdQty starts at 0, and FlowId is left empty.
                    row["ThresholdQty"] = 0;
                    dt.Rows.Add(row);
                }
            }

            // Each input token that matched neither a loaded Id nor a loaded Barcode produces one
            // not-found message. The messages are joined with no separator, and the table is
            // returned either way.
            var validItemList = itemIdList.Where(pk => existedItemBarcodes.Contains(pk) == false && existedItemIds.Contains(pk) == false).Select(pk => string.Format("输入的商品[{0}]信息不存在！", pk));
            if (validItemList.Count() > 0)
            {
                msg = StrUtil.UnionList(validItemList, "");
            }
            return new ObjResult { Msg = msg, Data = dt };
        }

        /// <summary>
        /// Columns are added without a type, so each one is a string column and values such as
        /// prices are stored as text.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("FlowId");
            dt.Columns.Add("ItemId");
            dt.Columns.Add("Barcode");
            dt.Columns.Add("ItemName");
            dt.Columns.Add("UnitId");
            dt.Columns.Add("UnitName");
            dt.Columns.Add("Size");
            dt.Columns.Add("RetailPrice");
            dt.Columns.Add("PurchasePrice");
            dt.Columns.Add("ActualQty");
            dt.Columns.Add("ThresholdQty");
            return dt;
        }

        /// <summary>
        /// Rows marked Deleted are ignored, so a removed item can be added again. The ItemId match
        /// is an exact string comparison.
        /// </summary>
        private bool IsExistProduct(DataTable dt, string ItemId)
        {
            var exist = false;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr.RowState != DataRowState.Deleted && dr["ItemId"].ToString() == ItemId)
                    {
                        exist = true;
                        break;
                    }
                }
            }
            return exist;
        }
    }
}
