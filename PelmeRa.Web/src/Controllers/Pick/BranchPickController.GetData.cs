/*
 * Answers a branch lookup request by reading a dynamic parameter object from ps.Param, picking a
 * query shape from its SheetType string, and returning the matching branches. The sheet-type
 * checks run from top to bottom, and the first one that matches returns. Most paths build a SQL
 * filter over alias a and pass it to a BranchBiz or PBranchBiz method, adding the operator's
 * grants from Sess.User and the free-text search in ps.FieldValue. Some paths instead decode
 * ps.SqlFilter into SelectBranchParams for a procedure call. Types that no check names fall
 * through to ListByProc with every collected value.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model;

namespace PelmeRa.Web.Controllers.Pick
{

    public partial class BranchPickController : PickController<Branch>
    {
        /// <summary>
        /// The return type is object because each path returns whatever its business call yields,
        /// such as the List&lt;Branch&gt; built for YH_DCBranch or by the fallback procedure.
        /// </summary>
        protected override object OnGetData(EntityParams ps)
        {
            // ps.Param is bound dynamically, so each member read below (SheetType, DCBranchId and
            // so on) is resolved at run time against whatever object the caller sent.
            dynamic sheetType = ps.Param;
            // Every extracted value starts as an empty string. When ps.Param is null, the
            // comparisons against sheet-type literals still run, and the empty-type block near the
            // end handles the request.
            string justsheetType = "";
            string DCBranchId = "";
            string ListDetailFlag = "";
            string SupplierId = "";
            string CustomerId = "";
            string OptionId = "";
            string PropertyId = "";

            if (sheetType != null)
            {
                // VarToStr turns each dynamic member into a string, and most checks compare these
                // copies. A few blocks still read sheetType members directly.
                justsheetType = BaseUtil.VarToStr(sheetType.SheetType);
                DCBranchId = BaseUtil.VarToStr(sheetType.DCBranchId);

                ListDetailFlag = BaseUtil.VarToStr(sheetType.ListDetailFlag);
                SupplierId = BaseUtil.VarToStr(sheetType.SupplierId);
                CustomerId = BaseUtil.VarToStr(sheetType.CustomerId);
                OptionId = BaseUtil.VarToStr(sheetType.OptionId);
                PropertyId = BaseUtil.VarToStr(sheetType.PropertyId);
            }


            // Delivery sheets, with or without the _Dest suffix. Here ps.SqlFilter holds encoded
            // parameters rather than SQL, and DecodeParams rebuilds them as SelectBranchParams for
            // ListDeliverySearchBranchByProc.
            if (new[] { "YH", "YH_Dest", "DS", "DS_Dest", "DQ", "DQ_Dest", "DR", "DR_Dest", "DD", "DD_Dest" }.Contains(justsheetType))
            {
                SelectBranchParams selectBranchParams = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectBranchParams)) as SelectBranchParams;
                // SheetType and DCBranchId are copied in from ps.Param because they travel
                // separately from the encoded filter.
                selectBranchParams.SheetType = justsheetType;
                selectBranchParams.DCBranchId = DCBranchId;
                #region
                if (sheetType != null)
                {
                    // A BranchId in the parameters is excluded from the result, so that branch is
                    // not offered in the list.
                    if (!BaseUtil.IsEmpty(sheetType.BranchId))
                    {
                        selectBranchParams.Param += " and Branch.Id !=" + SqlUtil.GetSQLValue(sheetType.BranchId) + " ";
                    }
                }
                #endregion

                //配送出入库单
                if (justsheetType == "DD")
                {
                    // For DD only, the list is limited to branches whose DeliveryBranchId is the
                    // given DC. An empty DCBranchId is replaced with the literal NOTFOUND, so the
                    // clause still compares against a concrete value rather than an empty one.
                    selectBranchParams.Param = selectBranchParams.Param + " and Branch.DeliveryBranchId =";
                    selectBranchParams.Param = selectBranchParams.Param + SqlUtil.GetSQLValue(string.IsNullOrEmpty(DCBranchId) ? "NOTFOUND" : DCBranchId);
                    selectBranchParams.Param = selectBranchParams.Param + " ";
                }


                // Free-text search: the typed value matches an exact Id or appears inside
                // MnemonicCode or Name. Single quotes are doubled before the text goes inside the
                // LIKE literal, so O'Neil becomes '%O''Neil%'. The same clause recurs in most
                // blocks below.
                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    selectBranchParams.Param = selectBranchParams.Param + " and (Branch.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or Branch.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or Branch.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }

                // Each fragment added above begins with "and", so the fragments chain onto
                // whatever Param already held after decoding.
                return BranchBiz.Proxy.ListDeliverySearchBranchByProc(ps.PagerInfo, selectBranchParams);
            }

            if (justsheetType == "All")
            {
                // All: a fresh EntityParams with no operator restriction. Its only filter is the
                // optional search, and no PagerInfo is copied, unlike the OperatorBranch block and
                // several later ones.
                EntityParams entityParams = new EntityParams();

                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    entityParams.SqlFilter = " (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }

                return BranchBiz.Proxy.ListByParams(entityParams);
            }

            if (justsheetType == "MP")
            {

                EntityParams entityParams = new EntityParams();
                // MP: branches whose UseFlag and DeliveryFlag are both '1' and whose Id is among
                // those returned by Sys_Fn_Select_OperatorBranch for the current user. No
                // PagerInfo is set.
                entityParams.SqlFilter = "  a.UseFlag ='1' AND a.DeliveryFlag='1' AND a.Id in " +
                    "(select * from Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(Sess.User.ID) + ")) ";
                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    entityParams.SqlFilter = entityParams.SqlFilter + " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) +
                        " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }

                return BranchBiz.Proxy.ListByParams(entityParams);
            }


            if (justsheetType == "OperatorBranch")
            {
                // OperatorBranch: branches other than Property '9' that have a row in
                // OperatorBranchGrant for the current user. When a search is present, its clause
                // is nested inside the same outer parentheses.
                EntityParams entityParams = new EntityParams();
                entityParams.PagerInfo = ps.PagerInfo;
                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    entityParams.SqlFilter = " a.Property not in ('9') and (a.id in (SELECT  BranchId FROM    OperatorBranchGrant {WHERE}  OperId ="
                        + SqlUtil.GetSQLValue(Sess.User.ID)
                        + ") and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%')) ";
                }
                else
                {
                    entityParams.SqlFilter = " a.Property not in ('9') and a.id in (SELECT BranchId FROM OperatorBranchGrant {WHERE} OperId =" + SqlUtil.GetSQLValue(Sess.User.ID) + ") ";
                }
                return BranchBiz.Proxy.ListByParams(entityParams);
            }

            if (justsheetType == "PV")
            {

                // PV: the allowed branches come from DeliveryItemBranch rows for SupplierId with
                // Dtype 'ZC'. Three outcomes follow: no rows gives an empty page, a single row
                // whose BranchId is * allows every granted branch, and otherwise only the listed
                // ids are allowed.
                DeliveryItemBranchBiz dibisne = DeliveryItemBranchBiz.Proxy;
                List<DeliveryItemBranch> dibs = dibisne.ListByParams(new EntityParams
                {
                    SqlFilter = " a.SupplierId=" + SqlUtil.GetSQLValue(SupplierId) + " and Dtype='ZC'"
                });
                EntityParams ps_temp = new EntityParams();
                ps_temp.PagerInfo = ps.PagerInfo;
                // The always-false 1=2 filter keeps the ListByParams call and its paging while
                // matching nothing.
                if (dibs == null || dibs.Count <= 0)
                {
                    ps_temp.SqlFilter = " 1=2 ";
                    return BranchBiz.Proxy.ListByParams(ps_temp);
                }
                // The * wildcard only counts when it is the sole row. Mixed with other rows, it is
                // handled as an ordinary id in the list built below.
                if (dibs.Count == 1 && dibs[0].BranchId.ToString().Trim() == "*")
                {
                    if (BaseUtil.VarToStr(ps.FieldValue) != "")
                    {
                        ps_temp.SqlFilter = "  (a.id in (SELECT  BranchId FROM    OperatorBranchGrant {WHERE} "
                           + " OperId =" + SqlUtil.GetSQLValue(Sess.User.ID) + ")"
                           + " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue)
                           + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%')) ";
                    }
                    else
                    {
                        ps_temp.SqlFilter = " a.id in (SELECT BranchId FROM OperatorBranchGrant {WHERE}"
                          + " OperId =" + SqlUtil.GetSQLValue(Sess.User.ID) + ") ";
                    }

                    return BranchBiz.Proxy.ListByParams(ps_temp);
                }
                // Builds a quoted, comma-separated id list: rows B01 and B02 give 'B01','B02', and
                // Substring then drops the trailing comma. The list is non-empty here because the
                // empty case has already returned.
                string tempts = "";
                foreach (DeliveryItemBranch dib in dibs)
                {
                    tempts += "'" + dib.BranchId + "',";
                }
                tempts = tempts.Substring(0, tempts.Length - 1);
                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    // Results must be both in the supplier's id list and granted to the current
                    // user in OperatorBranchGrant, with the search nested inside when given.
                    ps_temp.SqlFilter = "  a.id in(" + tempts + ")  and (a.id in (SELECT  BranchId FROM    OperatorBranchGrant {WHERE} "
                        + " OperId =" + SqlUtil.GetSQLValue(Sess.User.ID) + ")"
                        + " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue)
                        + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%')) ";
                }
                else
                {
                    ps_temp.SqlFilter = "  a.id in(" + tempts + ")"
                      + " and a.id in (SELECT BranchId FROM OperatorBranchGrant {WHERE}"
                      + " OperId =" + SqlUtil.GetSQLValue(Sess.User.ID) + ") ";

                }
                return BranchBiz.Proxy.ListByParams(ps_temp);
            }

            if (justsheetType == "VO")
            {

                EntityParams entityParams = new EntityParams();
                // VO: only branches with Property '9', plus the optional search.
                entityParams.SqlFilter = "  a.Property='9' ";
                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    entityParams.SqlFilter = entityParams.SqlFilter + " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }

                return BranchBiz.Proxy.ListByParams(entityParams);
            }



            if (justsheetType == "AlliedShop")
            {

                // AlliedShop: unlike the other blocks, the incoming ps.SqlFilter is used as SQL
                // text and extended. An empty one becomes 1=1 so the appended and-clauses have
                // something to attach to.
                var filter = ps.SqlFilter;

                if (string.IsNullOrEmpty(filter))
                {
                    filter = " 1=1 ";
                }

                // SupplierId acts as a mode switch here. Both modes keep branches that are in use,
                // granted to the current user, and pass the CASE test, which requires
                // InoutStockFlag '1' only for Property '8'. They differ only in how the final
                // Property 6 or 8 restriction is written.
                if (sheetType.SupplierId == "Expense")
                {
                    filter = filter + " and (CASE WHEN Property = '8' THEN a.InoutStockFlag ELSE '1' END)='1' and a.UseFlag = '1'"
                        + " AND ( a.id IN ( SELECT  BranchId FROM    OperatorBranchGrant WHERE  OperId =" + SqlUtil.GetSQLValue(Sess.User.ID) + ")) and a.Id in (select Id from Branch where Property in ('6','8'))";
                }
                else
                {
                    filter = filter + " and (CASE WHEN Property = '8' THEN a.InoutStockFlag ELSE '1' END)='1' and a.UseFlag = '1'"
                       + " AND ( a.id IN ( SELECT  BranchId FROM    OperatorBranchGrant WHERE  OperId =" + SqlUtil.GetSQLValue(Sess.User.ID) + ")) and (a.Id in (select Id from Branch  where 1 = 1 AND ( Property = '6' ) OR ( Property = '8' ) ) )";
                }


                // When SupplierId is AS and the system setting Account_League_Settlement equals
                // "0", branches whose parent has Property '6' are also excluded.
                if (sheetType.SupplierId == "AS" && BaseUtil.VarToStr(SysSettingBiz.Proxy.Load("Account_League_Settlement").Value) == "0")
                {
                    filter += " and a.ParentId not in( select Id from Branch where  Property='6' ) ";
                }

                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    filter = filter + " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue)
                        + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }
                // Results come from GetAccountSettle with the request's paging rather than from
                // ListByParams.
                return BranchBiz.Proxy.GetAccountSettle(ps.PagerInfo, filter);
            }
            if (justsheetType == "ListDest")
            {

                EntityParams entityParams = new EntityParams();
                // ListDest: branches returned by Bi_Fn_Get_Branch with 'AllChildOrgan' for the
                // current user's OrganNo, excluding Property '6', paged with the request's
                // PagerInfo.
                entityParams.SqlFilter = " (a.id in(select * from dbo.Bi_Fn_Get_Branch('AllChildOrgan'," + SqlUtil.GetSQLValue(Sess.User.OrganNo) + "))) and a.Property not in('6')";

                entityParams.PagerInfo = ps.PagerInfo;
                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    entityParams.SqlFilter = entityParams.SqlFilter + " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }

                return BranchBiz.Proxy.ListByParams(entityParams);
            }


            if (justsheetType == "Dest")
            {
                // Dest: the DC branch is loaded first because its Property decides the filter.
                // Every result must have InoutStockFlag and UseFlag '1'.
                var branch = BranchBiz.Proxy.Load(DCBranchId);
                string filter = "";
                filter += " a.InoutStockFlag='1' and a.UseFlag='1'";
                var headquartersCode = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Headquarters_Code", "");


                // For a DC with Property 8 or 9, candidates are Property 8 or 9 branches whose
                // Relation text contains the DC's ParentId, provided that parent is not
                // System_Headquarters_Code; the DC itself is left out. Otherwise, Property 8 and 6
                // branches are dropped, along with Property 9 branches whose parent is Property 6
                // or 8.
                if (branch.Property == "8" || branch.Property == "9")
                {
                    filter = filter + " and a.Id in (select Id from Branch where (charindex('"
                           + BaseUtil.VarToStr(branch.ParentId) + "',Relation) > 0 and " + SqlUtil.GetSQLValue(branch.ParentId)
                           + " <> " + SqlUtil.GetSQLValue(headquartersCode) + " and Property in ('8','9'))) and a.Id <>" + SqlUtil.GetSQLValue(sheetType.DCBranchId);
                }
                else
                {
                    filter = filter + " and a.Property not in ('8','6') and a.Id not in(select Id from Branch where ParentId in (select Id from Branch where Property in ('6','8')) and Property='9') ";
                }

                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    filter = filter + " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }

                // The third argument of GetDestBranch is empty here; TBS below passes the user id
                // in that position instead.
                return BranchBiz.Proxy.GetDestBranch(ps.PagerInfo, filter, "");
            }

            if (justsheetType == "LeagueFlag")
            {
                string filter = "";
                filter += " a.InoutStockFlag='1' and a.UseFlag='1'";

                var DCBranchID = DCBranchId;
                Branch branch = BranchBiz.Proxy.Load(DCBranchID);
                string sql = "";
                // LeagueFlag: the Property rules apply only when Delivery_TransferInOut_LeagueFlag
                // is "0" and a DC branch id is given. A Property 7 DC excludes Property 8 and 6
                // targets. A Property 8 or 6 DC excludes Property 7 targets and also prepares the
                // extra clause sql, which is used only in the around-branch condition further
                // down.
                if (DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_TransferInOut_LeagueFlag", "0") == "0" && !BaseUtil.IsEmpty(DCBranchID))
                {
                    if (branch.Property == "7")//客户调出店,不能调出总店和加盟店
                    {
                        filter += " and a.Property not in ('8','6') ";
                    }
                    else if (branch.Property == "8" || branch.Property == "6")//总店和加盟店  //可以调出 直营店和DC
                    {
                        filter += " and a.Property <> '7' ";

                        if (branch.Property == "8")//总店,可以调出对应加盟店的DC
                        {
                            // For a Property 8 DC, sql keeps Property 8 branches that share its
                            // ParentId when that parent has Property '6'. For a Property 6 DC, sql
                            // is always false.
                            sql = " and a.ParentId = (select ParentId from Branch where Branch.Id = " + SqlUtil.GetSQLValue(DCBranchID) + ") and Exists(select 1 from Branch where Property ='6' and Id = a.ParentId) and a.Property ='8' ";
                        }

                        if (branch.Property == "6")//加盟店
                        {
                            sql = " and 1 = 2 ";
                        }
                    }
                }

                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    filter = filter + " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }

                //是否环绕始发调拨， 1-允许  其他-不允许
                string aroundBrandFlag = sheetType.AroundBrandFlag;
                // Around transfer, when AroundBrandFlag is "1" and a DC is given: a target passes
                // if it is listed in AroundBranchSetting for the DC, or if the DC has no settings
                // at all and the sql clause holds. Example: a Property 6 DC with no settings gets
                // sql 1 = 2, so nothing passes; once settings exist, only listed around branches
                // can remain. When the league rules did not run, sql is empty and only the NOT
                // EXISTS test applies.
                if (aroundBrandFlag == "1" && !BaseUtil.IsEmpty(DCBranchID))
                {
                    filter = filter + " and ((NOT EXISTS (SELECT 1 FROM dbo.AroundBranchSetting WHERE BranchId = " + SqlUtil.GetSQLValue(DCBranchID) + ")" + sql + ")"
                        + " or a.Id in (SELECT AroundBranchId FROM dbo.AroundBranchSetting WHERE BranchId = " + SqlUtil.GetSQLValue(DCBranchID) + "))";
                }

                return BranchBiz.Proxy.GetDestBranch(ps.PagerInfo, filter, "");
            }

            if (justsheetType == "TBS")
            {
                // TBS: only the in-use and stock flags plus the search; the current user id is
                // passed to GetDestBranch as its third argument.
                string filter = "";
                filter += " a.InoutStockFlag='1' and a.UseFlag='1'";

                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    filter = filter + " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }

                return BranchBiz.Proxy.GetDestBranch(ps.PagerInfo, filter, Sess.User.ID);
            }


            if (justsheetType == "TBFlag")
            {
                string filter = "";
                filter += " a.InoutStockFlag='1' and a.UseFlag='1'";

                // TBFlag: Property 8 and 6 are excluded. When a DC branch id is given, the
                // candidates are narrowed to its siblings, which share its ParentId, and the DC
                // itself is left out.
                filter = filter + " and a.Property not in ('8','6') ";

                var branchId = DCBranchId;
                if (branchId != "")
                {
                    var parentId = BranchBiz.Proxy.Load(branchId).ParentId;
                    filter += string.Format(" and a.ParentId = '{0}' and a.id <> {1} ", parentId, SqlUtil.GetSQLValue(branchId));
                }

                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    filter = filter + " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }

                return BranchBiz.Proxy.GetDestBranch(ps.PagerInfo, filter, "");
            }


            if (justsheetType == "YH_DCBranch")
            {
                // YH_DCBranch: returns a plain list built from the warehouse table of the given
                // branch's DeliveryBranchId, with one Branch per row carrying only Id and Name.
                // With no BranchId, the list stays empty. No paging or search is applied.
                List<Branch> dcBranches = new List<Branch>();

                try
                {
                    var branchId = BaseUtil.VarToStr(sheetType.BranchId);
                    if (!string.IsNullOrEmpty(branchId))
                    {
                        Branch b = BranchBiz.Proxy.Load(branchId);

                        var dt = BranchBiz.Proxy.GetWarehouse(b.DeliveryBranchId);

                        foreach (DataRow dr in dt.Rows)
                        {
                            var id = BaseUtil.VarToStr(dr["Id"]);
                            var name = BaseUtil.VarToStr(dr["Name"]);
                            var branch = new Branch() { Id = id, Name = name };
                            dcBranches.Add(branch);
                        }

                    }
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }


                return dcBranches;

            }

            if (justsheetType == "AllIncomeBalance")
            {
                EntityParams entityParams = new EntityParams();
                entityParams.PagerInfo = ps.PagerInfo;
                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    // AllIncomeBalance: branches from Sys_Fn_Select_OperatorBranch for the current
                    // user, with the search nested in the same outer parentheses when given.
                    entityParams.SqlFilter = "(a.id in(select * from dbo.Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(Sess.User.ID) + ")) "
                        + "and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') )";
                }
                else
                    entityParams.SqlFilter = " (a.id in(select * from dbo.Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(Sess.User.ID) + ")))";

                return BranchBiz.Proxy.ListByParams(entityParams);
            }

            if (justsheetType == "DeliverySummaryBranch")
            {
                // DeliverySummaryBranch: each decoded form field (id, region, property, name) adds
                // a clause only when filled, and 1=1 gives the clauses a base to chain onto.
                SelectBranchParams selectBranchParams = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectBranchParams)) as SelectBranchParams;

                string filter = " 1=1 ";

                if (!BaseUtil.IsEmpty(selectBranchParams.BranchId))
                {
                    filter += " and a.Id=" + SqlUtil.GetSQLValue(selectBranchParams.BranchId);
                }

                if (!BaseUtil.IsEmpty(selectBranchParams.BranchRegion))
                {
                    filter += " and a.BranchRegion=" + SqlUtil.GetSQLValue(selectBranchParams.BranchRegion);
                }

                if (!BaseUtil.IsEmpty(selectBranchParams.PropertyId))
                {
                    filter += " and a.Property=" + SqlUtil.GetSQLValue(selectBranchParams.PropertyId);
                }

                if (!BaseUtil.IsEmpty(selectBranchParams.Name))
                {
                    filter += " and a.Name like '%" + selectBranchParams.Name.Replace("'", "''") + "%'";
                }

                if (BaseUtil.VarToStr(ps.FieldValue) != "")
                {
                    filter += " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }


                EntityParams entityParams = new EntityParams();
                entityParams.SqlFilter = filter;
                entityParams.PagerInfo = ps.PagerInfo;

                // The selected ids arrive separately as a semicolon list in sheetType.BranchId. An
                // empty value or the text null matches nothing. Otherwise, "A;B;" trims to "A;B"
                // and becomes a.Id in ('A','B'), with quotes in the ids doubled before the
                // semicolons are turned into separators.
                var branchIds = BaseUtil.VarToStr(sheetType.BranchId);
                var isEmpty = string.IsNullOrEmpty(branchIds);
                if (isEmpty || branchIds == "null")
                {
                    entityParams.SqlFilter += " and 1=2 ";
                }
                else
                {
                    branchIds = branchIds.TrimEnd(';');
                    entityParams.SqlFilter += " and a.Id in ('" + branchIds.Replace("'", "''").Replace(";", "','") + "') ";
                }

                return BranchBiz.Proxy.ListByParams(entityParams);
            }

            if (justsheetType == "promotion")
            {
                // promotion: the same form-field clauses as above plus UseFlag '1'. The search
                // text goes to PBranchBiz as ps.FieldName and ps.FieldValue instead of into the
                // filter.
                SelectBranchParams selectBranchParams = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectBranchParams)) as SelectBranchParams;

                string filter = " 1=1 ";

                if (!BaseUtil.IsEmpty(selectBranchParams.BranchId))
                {
                    filter += " and a.Id=" + SqlUtil.GetSQLValue(selectBranchParams.BranchId);
                }

                if (!BaseUtil.IsEmpty(selectBranchParams.BranchRegion))
                {
                    filter += " and a.BranchRegion=" + SqlUtil.GetSQLValue(selectBranchParams.BranchRegion);
                }

                if (!BaseUtil.IsEmpty(selectBranchParams.PropertyId))
                {
                    filter += " and a.Property=" + SqlUtil.GetSQLValue(selectBranchParams.PropertyId);
                }

                if (!BaseUtil.IsEmpty(selectBranchParams.Name))
                {
                    filter += " and a.Name like '%" + selectBranchParams.Name.Replace("'", "''") + "%'";
                }
                filter += " and a.UseFlag = '1' ";

                // An empty openNewBranchParam.Value chooses between the plain and Vip listings,
                // depending on whether PageInfo is empty. A non-empty value is passed on to
                // ListByParamsExceptSelf.
                if (string.IsNullOrEmpty(sheetType.openNewBranchParam.Value))
                {
                    if (string.IsNullOrEmpty(sheetType.PageInfo))
                    {
                        return DataBiz<PBranchBiz>.Proxy.ListByParams(ps.PagerInfo, ps.FieldName, ps.FieldValue, Sess.User.ID, filter);
                    }
                    else
                    {
                        return DataBiz<PBranchBiz>.Proxy.ListByParamsVip(ps.PagerInfo, ps.FieldName, ps.FieldValue, Sess.User.ID, filter);
                    }
                }

                return DataBiz<PBranchBiz>.Proxy.ListByParamsExceptSelf(ps.PagerInfo, ps.FieldName, ps.FieldValue, Sess.User.ID, filter, sheetType.openNewBranchParam.Value);
            }

            if (justsheetType == "FinanceVoucher")
            {
                // FinanceVoucher: operator branches from Sys_Fn_Select_OperatorBranch, the
                // optional search, and InOutStockFlag '1', paged with the request's PagerInfo.
                EntityParams entityParams = new EntityParams();
                /*增加按营业部过滤数据*/
                entityParams.SqlFilter = " (a.id in(select * from dbo.Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(Sess.User.ID) + ")))";

                if (!BaseUtil.IsEmpty(ps.FieldValue))
                {
                    entityParams.SqlFilter += " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }
                entityParams.SqlFilter += " and  a.InOutStockFlag='1' ";
                entityParams.PagerInfo = ps.PagerInfo;
                return BranchBiz.Proxy.ListByParams(entityParams);
            }

            // Sheet types served by the ListBranchByProc procedure call. The selection logic is
            // not built here; this block only fills the parameters for the call.
            if (justsheetType == "PA" || justsheetType == "PA_Area" || justsheetType == "SK" || justsheetType == "PO" || justsheetType == "PI" || justsheetType == "GI" || justsheetType == "PY" || justsheetType == "RO" || justsheetType == "KJ" || justsheetType == "XJ" || justsheetType == "SO" || justsheetType == "SI" || justsheetType == "SR" || justsheetType == "RI" || justsheetType == "SY"
                || justsheetType == "SD" || justsheetType == "SF" || justsheetType == "SP" || justsheetType == "SK"
                || justsheetType == "CF" || justsheetType == "CY" || justsheetType == "AF" || justsheetType == "AY" || justsheetType == "AS"
                || justsheetType == "DS" || justsheetType == "DI" || justsheetType == "DR" || justsheetType == "DQ" || justsheetType == "DP" || justsheetType == "TA"
                || justsheetType == "ZC" || justsheetType == "TB" || justsheetType == "TR"
                || justsheetType == "PH" || justsheetType == "PD" || justsheetType == "OO" || justsheetType == "CA" || justsheetType == "IO"
                || justsheetType == "SC" || justsheetType == "DS_Dest" || justsheetType == "DP_Dest"
                || justsheetType == "RT" || justsheetType == "LS" || justsheetType == "LS_DC" || justsheetType == "DA" || justsheetType == "JG" || justsheetType == "Base2"
                )
            {
                SelectBranchParams selectBranchParams = StrUtil.DecodeParams(ps.SqlFilter, typeof(SelectBranchParams)) as SelectBranchParams;
                selectBranchParams.SheetType = justsheetType;

                // DS_Dest, DP_Dest and LS pass DCBranchId as the destination id rather than as the
                // DC.
                if (justsheetType == "DS_Dest" || justsheetType == "DP_Dest" || justsheetType == "LS")
                {
                    selectBranchParams.DestBranchId = DCBranchId;//目的站
                }
                selectBranchParams.ListDetailFlag = sheetType.ListDetailFlag;
                // Here Param carries the raw search text, not a SQL fragment as in the delivery
                // block at the top.
                selectBranchParams.Param = ps.FieldValue; // 名称，助记码查询

                if (justsheetType == "IO" || justsheetType == "PO" || justsheetType == "PI")
                {
                    // SupplierId is forwarded only for IO, PO and PI.
                    selectBranchParams.SupplierId = sheetType.SupplierId;
                }

                return BranchBiz.Proxy.ListBranchByProc(ps.PagerInfo, selectBranchParams);
            }

            // An empty sheet type, including a null ps.Param, lists the current user's operator
            // branches that are in use, with the optional search.
            if (string.IsNullOrEmpty(justsheetType))
            {
                EntityParams entityParams = new EntityParams();
                entityParams.SqlFilter = " (a.id in(select * from dbo.Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(Sess.User.ID) + ")))";

                if (!BaseUtil.IsEmpty(ps.FieldValue))
                {
                    entityParams.SqlFilter += " and (a.Id=" + SqlUtil.GetSQLValue(ps.FieldValue) + " or a.MnemonicCode like '%" + ps.FieldValue.Replace("'", "''") + "%' or a.Name like '%" + ps.FieldValue.Replace("'", "''") + "%') ";
                }
                entityParams.SqlFilter += " and a.UseFlag = '1' ";
                entityParams.PagerInfo = ps.PagerInfo;
                return BranchBiz.Proxy.ListByParams(entityParams);
            }

            List<Branch> branchs = new List<Branch>();
            // Any other sheet type goes to ListByProc with the session user's id, operator branch
            // and SuperGrantFlag, plus every value read from ps.Param and the search text.
            branchs = BranchBiz.Proxy.ListByProc(ps.PagerInfo,
                justsheetType,
                Sess.User.ID,
                Sess.User.OperBranchId,
                ListDetailFlag,
                Sess.User.SuperGrantFlag,
                SupplierId, CustomerId, ps.FieldValue,
                OptionId, PropertyId, DCBranchId);


            //如果DCBranchId 不为空,则输出时,排除DC门店
            if (DCBranchId != null && DCBranchId != "")
            {
                // When a DC branch id is given, entries whose Id equals it are removed from the
                // procedure's result before returning.
                if (branchs != null)
                {
                    for (int i = 0; i < branchs.Count; i++)
                    {
                        var branch = branchs[i];
                        if (branch.Id == DCBranchId)
                        {
                            branchs.Remove(branch);
                        }
                    }
                }

                return branchs;

            }

            // Without a DC id, the procedure result is returned as the procedure gave it.
            return branchs;
        }
    }
}
