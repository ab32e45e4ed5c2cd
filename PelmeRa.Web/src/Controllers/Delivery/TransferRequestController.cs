/*
 * Serves the pages for transfer request sheets by filling in the hooks of SheetPageController. It
 * builds the list filter SQL, sets defaults on new sheets, derives status text when a sheet is
 * loaded, and validates and finishes sheets before saving. Approving and stopping a sheet are
 * handed to TransferRequestBiz. Item lookups turn typed item codes into detail rows in a table
 * shaped by GetTable, and the item picker data source builds a SelectItemParams query. The current
 * session user supplies the operator id and branch used throughout.
 */
#region Using directives
using ZalvoRa.Core;
using System;
using System.Data;
using System.Text;
using System.Net.Http;
using System.Web.Http;
using System.Text.RegularExpressions;
using System.Web.Http.Controllers;
using System.Linq;
using System.Web;
using Newtonsoft.Json.Linq;

using LanteTec.Model;
using LanteTec.Bll;
using GalvaVio.Web;

using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;

using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
#endregion

namespace PelmeRa.Web.Controllers.Delivery
{
    public class TransferRequestController : SheetPageController<TransferRequest>
    {

        /// <summary>
        /// Passed with the branch to GetSheetNo to get a new sheet Id, and stored as the sheet's
        /// Type when it is first saved.
        /// </summary>
        public static string SheetType = "TA";

        protected override string GetFuncId()
        {
            return "0707";
        }


        /// <summary>
        /// Sets the default date range of the list page from the user's query-day settings; these
        /// names match the OperDateFrom and OperDateTo keys that OnSqlFilter reads.
        /// </summary>
        protected override object OnLoadListPage()
        {
            return new
            {
                OperDateFrom = user.SheetQueryDaysBegin,
                OperDateTo = user.SheetQueryDaysEnd
            };

        }





        /// <summary>
        /// Starts from " 1=1 " so each helper can append its own clause. The date range is added
        /// only when a filter object arrives, but the branch restriction and the approval clause
        /// are appended in every case.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string all = " 1=1 ";
            if (obj != null)
            {
                string dateFrom = "", dateTo = "";
                // Known keys get exact or one-or-many matching. Any other key made only of word
                // characters becomes a like-match on the column of that name, and all remaining
                // keys are ignored.
                foreach (var filterField in (JObject)obj)
                {
                    if (filterField.Key == "OperDateFrom")
                    {
                        dateFrom = filterField.Value + "";
                    }
                    else if (filterField.Key == "OperDateTo")
                    {
                        dateTo = filterField.Value + "";
                    }
                    else if (filterField.Key == "BranchId")
                    {
                        SqlUtil.AndOneOrManySql(ref all, "a.BranchId", filterField.Value.VarToStr());
                    }
                    else if (filterField.Key == "DestBranchId")
                    {
                        SqlUtil.AndOneOrManySql(ref all, "a.DestBranchId", filterField.Value.VarToStr());
                    }
                    else if (filterField.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref all, "a.OperId", filterField.Value.VarToStr());
                    }
                    else if (filterField.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref all, "a.ApproveFlag", filterField.Value.VarToStr());
                    }
                    else if (Regex.IsMatch(filterField.Key, @"^\w+$"))
                    {
                        SqlUtil.AndQDoubleLike(ref all, "a." + filterField.Key, filterField.Value.VarToStr());
                    }
                }
                // A missing bound falls back to a fixed early date or to ten years from today, so
                // a filter with only one date still gets a closed range.
                DateTime dtFrom = string.IsNullOrEmpty(dateFrom) ? "2000-01-01".VarToDate() : dateFrom.VarToDate();
                DateTime dtTo = string.IsNullOrEmpty(dateTo) ? DateTime.Today.AddYears(10) : dateTo.VarToDate();
                SqlUtil.AndQSmallDate(ref all, "a.operDate", dtFrom.ToString("yyyy-MM-dd"), dtTo.ToString("yyyy-MM-dd"));
            }

            // With delivery branch grants, the list is limited to those branch ids. For example,
            // grant rows A and B give " and a.BranchId in ('A','B') ". Without grants, the filter
            // uses a subquery on OperatorBranchGrant instead.
            DataTable dt = OperatorBiz.Proxy.GetDeliveryBranchGrant(Sess.User.ID);
            if (dt.Rows.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                foreach (DataRow row in dt.Rows)
                {
                    // Puts a comma only before the second and later ids.
                    if (builder.ToString().Length > 0)
                        builder.Append(",");
                    builder.Append("'" + row["BranchId"] + "'");
                }
                string temSql = " and a.BranchId in (" + builder.ToString() + ") ";
                all += temSql;
            }
            else
            {
                all += " AND A.BranchId in (select BranchId from dbo.OperatorBranchGrant {where} OperId ='" + Sess.User.ID + "') ";
            }

            // Appended last; this is the clause MultiStageApproveSetupBiz returns for this entity
            // type and user.
            all += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID, new string[0]);

            return all;

        }



        /// <summary>
        /// Stamps the operator and operator branch from the session, sets the current time as the
        /// sheet date, and clears any cancel data carried by the entity.
        /// </summary>
        protected override void OnNewEntity(TransferRequest entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;

            // A default validity date is applied only when the current one is not later than
            // BaseUtil.VarToDate(null). If the system setting is empty, ValidityDate is left as it
            // is.
            if (entity.ValidityDate <= BaseUtil.VarToDate(null))
            {
                string val = MiscBiz.Proxy.GetSystemValue("Delivery_TransferRequest_ValidDays", null);
                if (!string.IsNullOrEmpty(val))
                {
                    // For example, a setting of "7" gives a validity seven days from now, counted
                    // from the current time.
                    entity.ValidityDate = DateTime.Now.AddDays(val.VarToInt());
                }
            }

            entity.TsStatus = "未生效";
            entity.CancelOper = null;
            entity.CancelDate = DateTime.MinValue;
            entity.CancelReason = null;
            // The id is read from the default branch with DecodeKeyAsStr and the display name with
            // DecodeValueAsStr.
            string defAuthBranch = Sess.User.DefaultBranch;
            if (!string.IsNullOrEmpty(defAuthBranch))
            {
                entity.BranchId = defAuthBranch.DecodeKeyAsStr();
                entity.BranchName = defAuthBranch.DecodeValueAsStr();
            }

        }


        /// <summary>
        /// Status text is derived on every load rather than stored. The expired check runs last, so
        /// it overrides the approval result: an approved sheet with EffectFlag set, or with a
        /// ValidityDate before today, shows as expired.
        /// </summary>
        protected override void OnLoadEntity(TransferRequest entity)
        {
            if (!entity.ApproveFlag)
            {
                entity.TsStatus = "未生效";
            }
            else
            {
                entity.TsStatus = "已生效";
            }

            if (entity.EffectFlag || entity.ValidityDate < DateTime.Today)
            {
                entity.TsStatus = "已过期";
            }
        }


        /// <summary>
        /// Returns Status 0 with the first failing message, or Status 1 when every check passes.
        /// The all-zero check must run before zero rows are dropped; an empty Details list also
        /// fails there, because a count of 0 equals 0.
        /// </summary>
        protected override ObjResult OnValidate(TransferRequest entity)
        {

            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            if (entity.Details.Where(t => t.TransferQty.Dequal(0d, 4)).ToList().Count == entity.Details.Count)
            {
                result.Msg = "请至少填写一笔调货数量。";
                return result;
            }

            // Changes the entity itself, so the later checks and the save see only the rows with a
            // quantity.
            entity.Details = entity.Details.Where(t => !t.TransferQty.Dequal(0d, 4)).ToList();

            if (entity.BranchId == entity.DestBranchId)
            {
                result.Msg = "要货机构和发货机构不能是同一机构。";
                return result;
            }

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }

            if (entity.Details.Count <= 0)
            {
                result.Msg = "单据明细不能为空。";
                return result;
            }
            // Compared with the current time, not today's date, so a validity set to midnight
            // today fails.
            if (entity.ValidityDate < DateTime.Now)
            {
                result.Msg = "有效期限必须大于今天。";
                return result;
            }

            // Stops at the first detail without a unit, and the message names that detail's
            // ItemId.
            foreach (var entry in entity.Details)
            {
                if (entry.UnitId.IsEmpty())
                {
                    result.Msg = string.Format("单据明细商品编码为{0}的【单位】不能为空！", entry.ItemId);
                    return result;
                }
            }

            result.Status = 1;
            return result;


        }

        protected override void OnSaveEntity(TransferRequest entity)
        {
            // Drops the zero-quantity rows before the total is taken, so Amount is the sum of
            // SubAmt over the rows that are kept.
            entity.Details = entity.Details.Where(t => !t.TransferQty.Dequal(0d, 4)).ToList();

            entity.Amount = entity.Details.Sum(p => p.SubAmt);
            // Only new sheets get a fresh number from GetSheetNo for this sheet type and branch;
            // saved sheets keep their Id.
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo(SheetType, entity.BranchId);
                entity.Type = SheetType;
                entity.EffectFlag = false;
            }

        }

        /// <summary>
        /// Approves with the flag set to true and the current user. Status 1 is returned whenever
        /// Approve returns; any exception it throws passes through.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {

            ObjResult result = new ObjResult();

            TransferRequestBiz.Proxy.Approve(id, true, Sess.User.ID);

            result.Status = 1;
            return result;


        }

        /// <summary>
        /// OrderStop reports failure through a non-empty msg, which is sent back with Status 0; an
        /// empty msg counts as success.
        /// </summary>
        protected override ObjResult OnStop(string id, string cancelReason)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            string msg;
            TransferRequestBiz.Proxy.OrderStop(id, Sess.User.ID, cancelReason, out msg);
            if (!string.IsNullOrEmpty(msg))
            {
                result.Msg = msg;
                return result;
            }
            result.Status = 1;
            return result;
        }








        /// <summary>
        /// queryParam.Id carries the item codes to look up, and param carries the sheet type and
        /// branch ids. Rows are added to a fresh table from GetTable.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id + "";
            string sheetType = param.SheetType + "";
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);
        }



        protected override Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }

        #region


        /// <summary>
        /// Returns the units of the given item as ItemBiz lists them with these fixed flags.
        /// </summary>
        [System.Web.Http.HttpPost]
        public DataTable GetItemUnits(dynamic obj)
        {
            string itemId = obj.ItemId + "";
            return ItemBiz.Proxy.GetItemUnits(itemId, false, false, true, true);
        }

        /// <summary>
        /// The business type is fixed to "TA", the order branch and supplier are left empty, and
        /// the operator comes from the session.
        /// </summary>
        [System.Web.Http.HttpGet]
        public object SelectItemUnit(string SheetType, string BranchId, string DCBranchId, string ItemId, string UnitId)
        {
            string OperId = Sess.User.ID;
            string OperBranchId = Sess.User.OperBranchId;
            string busType = "TA";
            string branchId = BranchId;
            string orderBranchId = "";
            string supplierId = "";
            string dcBranchId = DCBranchId;
            string itemId = ItemId;
            string unitId = UnitId;

            return ItemBiz.Proxy.SelectItemUnit(OperId, OperBranchId, busType, branchId, orderBranchId,
                                   supplierId, dcBranchId, itemId, unitId);
        }


        /// <summary>
        /// Splits id on ';' into entries of the form code$qty. For example, "A01$3;B02" gives A01
        /// with quantity 3 and B02 with 0. Because only a '$' after the first character counts,
        /// "$5" is taken whole as the code, with quantity 0.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            string branchId = param.BranchId + "";
            string destBranchId = param.DestBranchId + "";

            StringBuilder noticeBuilder = new StringBuilder();
            string[] values = id.Split(';');
            for (int i = 0; i < values.Length; i++)
            {
                string itemCodeTemp = values[i].LastIndexOf('$') > 0 ? values[i].Substring(0, values[i].LastIndexOf('$')) : values[i];
                itemCodeTemp = itemCodeTemp.Trim();
                double returnQty = (values[i].LastIndexOf('$') > 0 ? values[i].Substring(values[i].LastIndexOf('$') + 1) : "0").VarToFloat();
                //根据商品编码查询出该店铺商品
                string usedStock;
                // Looks up the item between the destination branch and the branch. Any text
                // returned in usedStock is collected as a notice, and that item gets no row.
                ItemProc itemProc = ItemBiz.Proxy.ItemByProc("TA", Sess.User.ID, Sess.User.OperBranchId, destBranchId, branchId, null, null, itemCodeTemp, "0", 0d, out usedStock, "", "");

                if (!string.IsNullOrEmpty(usedStock) && usedStock != "")
                {
                    noticeBuilder.Append(usedStock);
                }
                else
                {
                    DataRow row = dt.NewRow();
                    row["ItemId"] = itemProc.Id;
                    row["Barcode"] = itemProc.Barcode;
                    row["ItemName"] = itemProc.Name;
                    row["UnitId"] = itemProc.UnitId;
                    row["UnitName"] = itemProc.UnitName;
                    row["Size"] = itemProc.Size;
                    row["TransferQty"] = returnQty;
                    row["RetailPrice"] = itemProc.RetailPrice;
                    row["UnitFactor"] = itemProc.UnitFactor;
                    // Base quantity is the transfer quantity times the unit factor; for example, 3
                    // × 12 gives 36.
                    row["ActualQty"] = row["TransferQty"].VarToFloat() * row["UnitFactor"].VarToFloat();
                    row["StockQty"] = itemProc.EnquiryStockQty;
                    row["UnitBarcodeFlag"] = itemProc.UnitBarcodeFlag;
                    row["Memo"] = itemProc.Memo;
                    dt.Rows.Add(row);
                }
            }
            // Msg joins all notices with no separator, and Data holds rows for the accepted items
            // only.
            return new ObjResult
            {
                Msg = noticeBuilder.ToString(),
                Data = dt,
            };


        }

        #endregion

        #region 查看商品信息时查询库存信息


        /// <summary>
        /// 加载商品的sql方法
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            // The branch arrives in encoded form; only its key is used, at the point where
            // sqlParam.BranchId is set.
            string val = obj.Param.BranchId + "";

            // An empty SelectItemParams document is decoded to get a params object with default
            // values, which is then filled in below. Paging asks for page 0 with a size of 1.
            string st = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams eParam = new EntityParams
            {
                PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 },
                SqlFilter = st
            };

            SelectItemParams sqlParam = eParam.SqlFilter.DecodeParams(typeof(SelectItemParams)) as SelectItemParams;
            sqlParam.SheetType = "TA";
            sqlParam.OperId = Sess.User.ID;
            sqlParam.OperBranchId = Sess.User.OperBranchId;
            sqlParam.BranchId = val.DecodeKeyAsStr();

            string value = obj.QueryParam.FieldValue + "";
            // If the typed value matches exactly one barcode row, the query filters on that
            // barcode; otherwise Share.GetValueToSql builds the filter from the value.
            DataTable dtBarcodeItemId = ItemBiz.Proxy.GetItemIdBarcode(value, false, "", "");
            if (dtBarcodeItemId.Rows.Count == 1)
            {
                sqlParam.SQL = string.Format(" and Item.Barcode = '{0}'", dtBarcodeItemId.Rows[0]["Barcode"]);
            }
            else
            {
                sqlParam.SQL = Share.GetValueToSql(value, "cb");
            }

            // A row flagged "1" then overrides both choices: the first such row narrows the query
            // to its Id and Barcode, and the supplier filter is cleared.
            if (dtBarcodeItemId.Rows.Count > 0)
            {
                var flaggedRows = dtBarcodeItemId.AsEnumerable()
                .Where(x => x["flag"].ToString() == "1")
                .ToList();

                if (flaggedRows.Count > 0)
                {
                    sqlParam.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", flaggedRows[0]["Id"], flaggedRows[0]["Barcode"]);
                    sqlParam.SupplierId = null;
                }
            }
            return ItemBiz.Proxy.ListItemByProc(eParam.PagerInfo, sqlParam);
        }

        #endregion

        /// <summary>
        /// Column names match the fields GetItemBySheetType fills. Columns are added by name only,
        /// so they hold strings, and ActualQty is computed by converting with VarToFloat.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable result = new DataTable();

            result.Columns.Add("ItemId");
            result.Columns.Add("Barcode");
            result.Columns.Add("ItemName");
            result.Columns.Add("UnitId");
            result.Columns.Add("UnitName");
            result.Columns.Add("Size");
            result.Columns.Add("TransferQty");
            result.Columns.Add("UnitFactor");
            result.Columns.Add("ActualQty");
            result.Columns.Add("RetailPrice");
            result.Columns.Add("Memo");
            result.Columns.Add("StockQty");
            result.Columns.Add("UnitBarcodeFlag");

            return result;
        }


    }
}
