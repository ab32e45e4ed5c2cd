/*
 * Handles headquarters distribution sheets of type "DD", which split item quantities across
 * receiving branches of a distribution centre. OnSqlFilter builds the list-query condition, adding
 * the operator's branch grants and the multi-stage approval SQL. OnSaveEntity flattens the branch
 * list and per-branch item quantities into rows for DistributionBiz. OnLoadEntity and
 * OnGetDataById both go through GetPickInfo. GetPickInfo uses GetItemBySheetType to fill a
 * GetTable table with item rows looked up by barcode, then attaches per-branch quantities from
 * GetDisInfo or from an imported list held in the session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using LanteTec.Bll;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using System.Text;
using PelmeRa.Web.Models;
using PelmeRa.Web.Global;

namespace PelmeRa.Web.Controllers.Delivery
{
    /// <summary>
    /// 总部门店配货单
    /// </summary>
  
    public class DeliveryDistributionController : SheetPageController<Distribution>
    {

        protected override string GetFuncId()
        {
            // Returned to the base SheetPageController as this page's function id.
            return "0788";
        }
        /// <summary>
        /// Builds the WHERE fragment for the list page, starting from "1 = 1" so every later
        /// condition, including the raw strings appended below, can begin with AND.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string id = obj.Id;
            // The DCBranchName field of the query holds an encoded key, decoded here and matched
            // against a.DCBranchId.
            string DCBranchId = obj.DCBranchName;
            string OperId = obj.OperId;
            string OperDateFrom = obj.OperDateFrom;
            string OperDateTo = obj.OperDateTo;
            string ApproveFlag = obj.ApproveFlag;
            string sql = "1 = 1";
            SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(id));
            SqlUtil.AndQSame(ref sql,"a.DCBranchId", BaseUtil.DecodeKeyAsStr(DCBranchId));
            SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.DecodeKeyAsStr(OperId));
            // Missing dates are widened so the range filter always applies: with neither date
            // given, the range is 2000-01-01 through today plus ten years, both formatted
            // yyyy-MM-dd.
            DateTime fromDate = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            DateTime toDate = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
            SqlUtil.AndQSmallDate(ref sql, "a.operDate", fromDate.ToString("yyyy-MM-dd"), toDate.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(ApproveFlag));
           
            #region 根据登录者权限管理加上对应门店（DCBranchId）的查询
            // When the operator has delivery-branch grants, results are limited to those
            // distribution centres. Each id is quoted and its single quotes are doubled, e.g. rows
            // 001 and O'K give in ('001','O''K').
            DataTable dt  = OperatorBiz.Proxy.GetDeliveryBranchGrant(Sess.User.ID);
            if (dt.Rows.Count > 0)
            {
                StringBuilder stringbuilder  = new StringBuilder();
                foreach (DataRow dr in dt.Rows)
                {
                    // A comma is written only before the second and later ids.
                    if (stringbuilder.ToString().Length > 0)
                    {
                        stringbuilder.Append(",");
                    }
                    stringbuilder.Append("'" + BaseUtil.VarToStr(dr["BranchId"]).Replace("'", "''") + "'");
                }
               string  sqlStr=  " and a.DCBranchId in (" + stringbuilder.ToString() + ") ";
                sql += sqlStr;
           
            }
            else
            {
                // With no grant rows, the restriction becomes a subquery on OperatorBranchGrant
                // for the current operator id, with that id's quotes doubled.
                sql = sql + " AND A.DCBranchId in (select BranchId from dbo.OperatorBranchGrant {where} OperId ='" + BaseUtil.VarToStr(Sess.User.ID).Replace("'", "''") + "') ";
            }
            #endregion
            #region 配货单的多级审核功能
            // The multi-stage approval condition for this entity type and user is appended after
            // the branch restriction.
            sql += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);
            #endregion

            return sql;
        }

        protected override object OnLoadListPage()
        {
            // The list page starts with the user's configured default query day range.
            string beginDays = user.SheetQueryDaysBegin;
            string endDays = user.SheetQueryDaysEnd;
            return new
            {
                OperDateBegin = beginDays,
                OperDateEnd = endDays,
            };
        }

        protected override PowerItem GetLoadPower()
        {
            var power = base.GetLoadPower();
            // Takes the base load permissions and additionally enables CanPertinent for this page.
            power.CanPertinent = true;
            return power;
        }

        protected override void OnNewEntity(Distribution entity)
        {
            // New sheets default their operation date, branch and operator to the logged-in
            // session user.
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
        }

        protected override void OnSaveEntity(Distribution entity)
        {
            // Type is forced to "DD" on every save. A new sheet gets its number from GetSheetNo
            // for its distribution centre before the detail rows are built, because those rows
            // carry entity.Id as their SheetId.
            entity.Type = "DD";
            if (entity.IsNewEntity)
            {
                string sheetId = MiscBiz.Proxy.GetSheetNo("DD", entity.DCBranchId);
                entity.Id = sheetId;
            }
            //1.拆分门店

            List<DistributionBranch> disBranchList = new List<DistributionBranch>();
            List<DistributionBranchEntry> disList = new List<DistributionBranchEntry>();

            // BranchIds is a semicolon list that may end with ';', as OnLoadEntity writes it.
            // Empty segments are skipped and trailing spaces trimmed, so "001;002;" yields two
            // branch rows.
            string[] brancharry = entity.BranchIds.Split(';');

            foreach (var branchId in brancharry)
            {
                if (!string.IsNullOrEmpty(branchId))
                {
                    DistributionBranch disBranch = new DistributionBranch();
                    disBranch.SheetId = entity.Id;
                    disBranch.BranchId = branchId.TrimEnd();
                    disBranchList.Add(disBranch);
                }
            }
            //2.拆分商品
            foreach (var detail in entity.Details)
            {
                // Each detail's branchQtyDetail is flattened into one entry per item and branch,
                // all tagged with this sheet id.
                foreach (var branchQty in detail.branchQtyDetail)
                {
                    DistributionBranchEntry dis = new DistributionBranchEntry();
                    dis.SheetId = entity.Id;
                    dis.ItemId = branchQty.ItemId;
                    dis.BranchId = branchQty.BranchId;
                    dis.DistributionQty = branchQty.DistributionQty;
                    disList.Add(dis);
                }
            }

            // The branch rows and quantity rows are handed over together with the sheet id in one
            // call.
            DistributionBiz.Proxy.EditDistributionDetail(entity.Id, disBranchList, disList);
        }

        protected override void OnLoadEntity(Distribution entity)
        {
            //1.查询门店的名称
            DataTable dtBranch = DistributionBiz.Proxy.GetDistributionBranch(entity.Id);
            // Rebuilds BranchIds from the stored branch rows' Id column, each followed by ';'
            // (e.g. "001;002;"). This is the same format OnSaveEntity splits; the list form goes
            // to GetPickInfo.
            List<string> branchIdList = new List<string>();
            string branchIds = "";
            if (dtBranch.Rows.Count > 0)
            {
                StringBuilder branchNames = new StringBuilder();
                foreach (DataRow dr in dtBranch.Rows)
                {
                    branchIds += dr["Id"].ToString().TrimEnd() + ";";
                    branchIdList.Add(dr["Id"].ToString().TrimEnd());
                }
            }
            entity.BranchIds = branchIds;

            //3.将商品ID拼接成字符串
            List<string> idList = entity.Details.Select(a => a.ItemId).Distinct().ToList();
            // Distinct item ids of the details are joined with ';', with nulls turned into empty
            // strings, giving the id string GetPickInfo expects.
            string id = string.Join(";", idList.Select(a => { return (String.IsNullOrEmpty(a) ? "" : a); }).ToList());

            //3.查询商品信息
            string DCBranchId = entity.DCBranchId;
            DataTable dt = GetTable();
            // Passing the entity makes GetPickInfo reuse entity.Details instead of mapping the
            // freshly built item table.
            List<DistributionEntry> entityList = GetPickInfo(dt, entity.Type, id, branchIdList, entity.DCBranchId, entity);
            // Saved quantities then override those from GetPickInfo. Each branch entry looks up
            // its BranchId and ItemId pair in the stored rows and gets 0 when no row matches.
            DataTable dtBranchQty = DistributionBiz.Proxy.GetDistributionBranchEntry(entity.Id);
            entityList.ForEach(a =>
            {
                a.branchQtyDetail.ForEach(q =>
                {
                    var a1 = dtBranchQty.Select("BranchId = '" + q.BranchId.Trim() + "' and ItemId = '" + q.ItemId.Trim() + "'");
                    q.DistributionQty = (a1 != null && a1.Count() > 0) ? BaseUtil.VarToFloat(a1[0]["DistributionQty"]) : 0;
                });
                // The item total is the sum of its branch quantities, and ActualQty multiplies it
                // by UnitFactor; e.g. 3 and 2 with factor 12 give 5 and 60.
                a.DistributionQty = a.branchQtyDetail.Select(x => x.DistributionQty).Sum();
                a.ActualQty = a.DistributionQty * a.UnitFactor;
            });
            entity.Details = entityList;
        }

        protected override object OnLoadPage(Distribution entity)
        {
            // For an existing sheet, returns the stored branch Name values each followed by ';'. A
            // new sheet gets an empty string.
            string branchIs = "";
            if (!entity.IsNewEntity)
            {
                //1.查询门店的名称
                DataTable dtBranch = DistributionBiz.Proxy.GetDistributionBranch(entity.Id);
                if (dtBranch.Rows.Count > 0)
                {
                    StringBuilder branchNames = new StringBuilder();
                    foreach (DataRow dr in dtBranch.Rows)
                    {
                        branchIs += dr["Name"].ToString().TrimEnd() + ";";
                    }
                }
            }
            return new
            {
                BranchIds = branchIs
            };
        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            string DCBranchId = param.DCBranchId;
            // Without receiving branches there is nothing to distribute. The call returns Status 0
            // with a message asking the user to choose the receiving organisation first.
            if (param.BranchId.ToString() == "")
            {
                ObjResult objresult1 = new ObjResult();
                objresult1.Status = 0;
                objresult1.Msg = "";
                objresult1.Msg = "请先选择需要收货的机构。";
                return objresult1;
            }
            List<string> branchIdList = new List<string>();

            // The semicolon-separated branch ids become the branch list used to query per-branch
            // quantities.
            branchIdList = ((string[])param.BranchId.ToString().Split(';')).ToList();


            DataTable dt = GetTable();

            // IsImport is converted through a string to a bool. When true, GetPickInfo takes
            // branch quantities from the imported session list instead of the database.
            bool IsImport1 = BaseUtil.VarToBool(BaseUtil.VarToStr(param.IsImport));


            return new ObjResult()
            {
                Data = GetPickInfo(dt, sheetType, id, branchIdList, DCBranchId, null, IsImport1)
            };
        }

        protected override Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }

        /// <summary>
        /// 填充数据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="sheetType"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        protected List<DistributionEntry> GetPickInfo(DataTable dt, string sheetType, string id, List<string> branchIdList, string DCBranchId, Distribution entity = null, bool IsImport = false)
        {
            // Each ';' segment of id keeps only the part before '#'. Item and branch ids are
            // quoted with doubled quotes and comma-joined for GetDisInfo, e.g. "A#x;B" gives
            // 'A','B'.
            List<string> idList = new List<string>();
            id.Split(';').ToList().ForEach(a =>
            {
                String[] aArry = a.Split('#');
                idList.Add(aArry[0]);
            });
            string strId = string.Join(",", idList.Select(a => { return "'" + a.Replace("'", "''") + "'"; }).ToList());
            string brancIdhList = string.Join(",", branchIdList.Select(a => { return "'" + a.Replace("'", "''") + "'"; }).ToList());
            //获取商品信息
            DataTable dtItem = GetItemBySheetType(dt, sheetType, id, DCBranchId);
            DataTable dt1 = DistributionBiz.Proxy.GetDisInfo(brancIdhList, strId);
            List<DistributionEntry> entityList = new List<DistributionEntry>();
            List<DistributionBranchEntry> disList = new List<DistributionBranchEntry>();

            // Without an entity, each item row is copied by reflection onto the DistributionEntry
            // properties whose names match a column, converting the column value with
            // Convert.ChangeType. With an entity, its existing details are used as they are.
            if (entity == null)
            {
                dtItem.AsEnumerable().ToList().ForEach(a =>
                {
                    DistributionEntry tempEntity = new DistributionEntry();
                    tempEntity.GetType().GetProperties().ToList().ForEach(q =>
                    {
                        if (dtItem.Columns.Contains(q.Name))
                        {
                            q.SetValue(tempEntity, Convert.ChangeType(a[q.Name], q.PropertyType), null);
                        }
                    });
                    entityList.Add(tempEntity);
                });
            }
            else
            {
                foreach (var detail in entity.Details)
                {
                    entityList.Add(detail);
                }
            }
            #region 从session里面取值  
            if (IsImport == true)
            {
                // Each imported entry has the form "barcode,branch|qty;branch|qty", e.g.
                // "6901,001|5;002|3". The barcode is resolved through ItemByProc with sheet type
                // "YH".
                List<string> entryList = ExtSessions.SessionExt(this).Get<List<string>>(ENTRY_LIST_SESS_ID);
                if (entryList != null && entryList.Count > 0)
                {
                    string strmsg = string.Empty;
                    foreach (string importEntry in entryList)
                    {
                        ItemProc itemProc = ItemBiz.Proxy.ItemByProc("YH",
                            Sess.User.ID,
                            Sess.User.OperBranchId,
                            DCBranchId,
                            DCBranchId,
                            null,
                            null,
                            importEntry.Split(',')[0].Trim(),  //barcode
                            "0",
                            0,
                            out strmsg);
                        // An entry whose item lookup returns a message is skipped entirely.
                        if (!string.IsNullOrEmpty(strmsg))
                        {
                            if (strmsg != "")
                            {
                                continue;
                            }
                        }
                        // The second comma field holds the branch and quantity pairs. Empty pairs
                        // are ignored.
                        string[] BranchreceiveArry = importEntry.Split(',')[1].Trim().Split(';');
                        if (BranchreceiveArry != null)
                        {
                            foreach (string branchQtyPair in BranchreceiveArry)
                            {
                                if (string.IsNullOrEmpty(branchQtyPair))
                                {
                                    continue;
                                }
                                // IndexOf('|') > 0 requires a non-empty branch id before the bar,
                                // so pairs without one are dropped.
                                if (branchQtyPair.IndexOf('|') > 0)
                                {
                                    //BranchId|数量 形式
                                    DistributionBranchEntry dis = new DistributionBranchEntry();
                                    string brID = "'" + BaseUtil.VarToStr(branchQtyPair.Split('|')[0]).Replace("'", "''") + "'";
                                    // Branch name and stock figures come from GetDisInfo for that
                                    // single branch and item, while the quantity comes from the
                                    // imported pair. If no row is found, the pair is dropped.
                                    DataTable dt2 = DistributionBiz.Proxy.GetDisInfo(brID, "'" + itemProc.Id.Trim().Replace("'", "''") + "'");
                                    if (dt2 != null && dt2.Rows.Count > 0)
                                    {
                                        dis.BranchId = dt2.Rows[0]["BranchId"].ToString();
                                        dis.BranchName = dt2.Rows[0]["BranchName"].ToString();
                                        dis.ItemId = dt2.Rows[0]["ItemId"].ToString();
                                        dis.DistributionQty = BaseUtil.VarToFloat(branchQtyPair.Split('|')[1]);
                                        dis.StockQty = BaseUtil.VarToFloat(dt2.Rows[0]["StockQty"].ToString());
                                        dis.InTransferQty = BaseUtil.VarToFloat(dt2.Rows[0]["InTransferQty"].ToString());
                                        dis.InDeliveryQty = BaseUtil.VarToFloat(dt2.Rows[0]["InDeliveryQty"].ToString());
                                        disList.Add(dis);

                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            else
            {
                // Without import, every GetDisInfo row becomes a branch entry, with its Qty column
                // as the distribution quantity.
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    DistributionBranchEntry dis = new DistributionBranchEntry();
                    dis.BranchId = dt1.Rows[i]["BranchId"].ToString();
                    dis.BranchName = dt1.Rows[i]["BranchName"].ToString();
                    dis.ItemId = dt1.Rows[i]["ItemId"].ToString();
                    dis.DistributionQty = BaseUtil.VarToFloat(dt1.Rows[i]["Qty"].ToString());
                    dis.StockQty = BaseUtil.VarToFloat(dt1.Rows[i]["StockQty"].ToString());
                    dis.InTransferQty = BaseUtil.VarToFloat(dt1.Rows[i]["InTransferQty"].ToString());
                    dis.InDeliveryQty = BaseUtil.VarToFloat(dt1.Rows[i]["InDeliveryQty"].ToString());
                    disList.Add(dis);

                }
            }

            entityList.ForEach(a =>
            {
                // Branch entries are attached to items by exact ItemId match, and the totals are
                // recomputed the same way as in OnLoadEntity.
                a.branchQtyDetail = disList.Where(q => q.ItemId == a.ItemId).ToList();
                a.DistributionQty = a.branchQtyDetail.Select(x => x.DistributionQty).Sum();
                a.ActualQty = a.DistributionQty * a.UnitFactor;
            });
            return entityList;
        }
        /// <summary>
        /// 根据类型查询
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, string id, string DCBranchId)
        {
            // Each ';' segment is looked up by its barcode, the part before '#' trimmed, with the
            // distribution centre passed for both branch arguments. A lookup message is appended
            // to content and the segment gets no row.
            StringBuilder content = new StringBuilder();
            string[] strArray = id.Split(';');

            for (int i = 0; i < strArray.Length; i++)
            {

                float qty = (float)BaseUtil.VarToFloat(strArray[i].LastIndexOf('$') > 0 ? strArray[i].Substring(strArray[i].LastIndexOf('$') + 1) : "0");
                //按条码查询
                string strmsg = "";
                ItemProc item = ItemBiz.Proxy.ItemByProc("YH",
                    Sess.User.ID,
                    Sess.User.OperBranchId,
                    DCBranchId,
                    DCBranchId,
                    null,
                    null,
                    strArray[i].Split('#')[0].Trim(),  //barcode
                    "0",
                    0,
                    out strmsg);
                if (!string.IsNullOrEmpty(strmsg))
                {
                    if (strmsg != "")
                    {
                        content.Append(strmsg);
                        continue;
                    }
                }

                // Found items are added to the passed-in table, which is also returned, with
                // FlowId and quantities zeroed. Column names must match those created by GetTable.
                DataRow row = dt.NewRow();
                row["FlowId"] = 0;
                row["ItemId"] = item.Id;
                row["Barcode"] = item.Barcode;
                row["ItemName"] = item.Name;
                row["ItemClsName"] = item.ItemClsName;
                row["UnitId"] = item.UnitId;
                row["UnitName"] = item.UnitName;
                row["Size"] = item.Size;
                row["DistributionQty"] = 0;
                row["UnitFactor"] = item.UnitFactor;
                row["ActualQty"] = 0;
                row["Memo"] = item.Memo;
                row["StockQty"] = item.StockQty;
                dt.Rows.Add(row);

            }

            return dt;
        }

        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            // Builds the item picker's data source from an empty SelectItemParams document. It
            // fixes sheet type "YH", the session operator and the decoded distribution centre, and
            // requests page 0 with page size 1.
            string DCBranchId = obj.Param.DCBranchId;
            string param = "<?xml version='1.0' encoding='utf-16'?> \r\n                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams entityParam = new EntityParams();
            entityParam.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 };
            entityParam.SqlFilter = param;
            SelectItemParams entity = StrUtil.DecodeParams(entityParam.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            entity.SheetType = "YH";
            entity.OperId = Sess.User.ID;
            entity.OperBranchId = Sess.User.OperBranchId;
            entity.DCBranchName = BaseUtil.DecodeKeyAsStr(DCBranchId); ;

            string queryParam = obj.QueryParam.FieldValue;
            // If the typed text resolves to exactly one item, the filter is an exact barcode match
            // with quotes doubled. Otherwise Share.GetValueToSql builds the filter from the text.
            DataTable itemBarcodeDt = ItemBiz.Proxy.GetItemIdBarcode(queryParam, false);
            if (itemBarcodeDt.Rows.Count == 1)
            {
                entity.SQL = string.Format(" and Item.Barcode = '{0}'", BaseUtil.VarToStr(itemBarcodeDt.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                entity.SQL = Share.GetValueToSql(queryParam, "cb");
            }

            return ItemBiz.Proxy.ListItemByProc(entityParam.PagerInfo,entity);
        }
        private DataTable GetTable()
        {
            // The columns are added without a type, so each is a string column. Their names match
            // the row fields set in GetItemBySheetType and the DistributionEntry properties filled
            // by reflection in GetPickInfo.
            DataTable dt = new DataTable();
            dt.Columns.Add("FlowId");
            dt.Columns.Add("ItemId");
            dt.Columns.Add("Barcode");
            dt.Columns.Add("ItemName");
            dt.Columns.Add("ItemClsName");
            dt.Columns.Add("UnitId");
            dt.Columns.Add("UnitName");
            dt.Columns.Add("Size");
            dt.Columns.Add("DistributionQty");
            dt.Columns.Add("UnitFactor");
            dt.Columns.Add("ActualQty");
            dt.Columns.Add("Memo");
            dt.Columns.Add("StockQty");
            return dt;

        }

        protected override ObjResult OnApprove(string id)
        {
            string strmsg = "";
            // Approval reports its outcome only through strmsg. The result always carries Status 1
            // with whatever message came back.
            DistributionBiz.Proxy.Approve(id, Sess.User.ID, ref strmsg);
            return new ObjResult() { Status = 1, Msg = strmsg };

        }
    }
}
