/*
 * Filters the items offered for picking into a combined item. OnSqlFilter turns the search text
 * and the tree selection into a WHERE fragment that starts from 1=1, so each later condition can
 * begin with and. OnGetData extends the filter it receives with fixed exclusions, a mode chosen by
 * Param.Head, the operator's branch scope and the class and supplier grants, then lists items with
 * the incoming paging.
 */
using System;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;

namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// 组装品选择器
    /// </summary>
    public class ItemForCombinePickController : PickController<Item>
    {
        /// <summary>
        ///  定义查询的选项
        /// </summary>
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string sqlFilter = " 1=1 ";
            string treeValue = queryParam.TreeValue;
            string treeType = queryParam.TreeType;
            string queryKeys = queryParam.FieldValue;
            if (!BaseUtil.IsEmpty(queryKeys))
            {
                // Doubling single quotes keeps the text inside the SQL string literals built
                // below; for example a'b becomes a''b.
                queryKeys = queryKeys.Replace("'", "''");
                // Id, mnemonic code, name and item barcode are matched as substrings, but
                // ItemBarcode.Barcode is compared without added wildcards, so there the text must
                // match the whole barcode unless it contains wildcards of its own.
                string condition = " a.Id like '%" + queryKeys
                    + "%' or a.Id in (select ItemId from ItemBarcode where ItemBarcode.Barcode like '"
                    + queryKeys + "') ";
                condition += " or a.MnemonicCode like '%" + queryKeys + "%' ";
                condition += " or a.Name like '%" + queryKeys + "%' ";
                condition += " or a.Barcode like '%" + queryKeys + "%' ";
                sqlFilter += " and (" + condition + ")";
            }
            if (!BaseUtil.IsEmpty(treeValue)) 
            {
               string value = BaseUtil.VarToStr(treeValue);
               // TreeType picks the column: 0 for item class, 1 for brand, any other value for
               // supplier.
               if (treeType == "0")
               {
                   SqlUtil.AndQLike(ref sqlFilter, "a.ItemClsId", value);
               }
               else if (treeType == "1")
               {
                   SqlUtil.AndQSame(ref sqlFilter, "a.ItemBrandId", value);
               }
               else
               {
                   SqlUtil.AndQSame(ref sqlFilter, "a.SupplierId", value);
               }
            }
            return sqlFilter;
        }

        /// <summary>
        /// 定义数据的提供者方法
        /// </summary>
        protected override dynamic OnGetData(EntityParams ps)
        {
            // Only the paging info and the new filter reach the list call; other fields of ps are
            // not passed on.
            EntityParams newPs = new EntityParams();
            newPs.PagerInfo = ps.PagerInfo;
            string sqlFilter = ps.SqlFilter;
            // Bulk items and items listed in any BulkItemEntry are excluded in every mode.
            sqlFilter += " and a.BulkItemFlag = '0' ";
            sqlFilter += " and not Exists(select 1 from BulkItemEntry where ItemId=a.Id) ";

            // Head 1 keeps only items without a parent; 0 drops grade items and items in a combine
            // whose CombineSplitFlag is 2; 2 drops grade items and anything in any combine entry,
            // whether as component or as combine. Each of these modes excludes ItemStatus 2, and
            // other values add nothing.
            if (ps.Param.Head.ToString() == "1")
            {
                sqlFilter += " and isnull(a.ParentId,'')='' and a.ItemStatus<>'2' ";
            }
            else if (ps.Param.Head.ToString() == "0")
            {
                sqlFilter += " and a.ItemStatus<>'2' and a.GradeItemFlag = '0' and not exists " +
                        "(select 1  from ItemCombineEntry left join ItemCombine " +
                        "on (ItemCombineEntry.CombineId=ItemCombine.ParentItemId) " +
                        "where CombineSplitFlag='2' and (ItemCombineEntry.ItemId=a.Id or ItemCombineEntry.CombineId=a.Id )) ";
            }
            else if (ps.Param.Head.ToString() == "2")
            {
                sqlFilter += " and a.ItemStatus<>'2' and a.GradeItemFlag = '0' and not exists " +
                        "(select 1 from ItemCombineEntry where (ItemCombineEntry.ItemId=a.Id or ItemCombineEntry.CombineId=a.Id )) ";
            }

            //获取操作员部门仓库
            Branch branch = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
            // With a manage scope, only items in that scope's entries, plus items whose parent is
            // in them, remain; the doubled braces put a literal {where} token into the SQL.
            if (!string.IsNullOrEmpty(branch.ManageScope))
            {
                sqlFilter = sqlFilter + string.Format(" and a.id in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' " +
                    "UNION ALL select Id from Item where ParentId in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' )) ", branch.ManageScope.Replace("'", "''"));
            }

            Operator op = OperatorBiz.Proxy.Load(Sess.User.ID);
            // Super-granted operators skip both grant checks below.
            if (!op.SuperGrantFlag) //非超管权限验证
            {
                if (!op.GrantItemClsFlag)
                {
                    // The item class d.Id must start with a class granted to the operator, so a
                    // grant of 01 also covers 0102.
                    sqlFilter = sqlFilter + string.Format
                        (" and d.Id IN (SELECT DISTINCT ItemCls.Id FROM dbo.OperatorItemClsGrant \r\n" +
                            "\t\t\t\t\t\t\t\t\t\t\t\t\t\tLEFT JOIN dbo.ItemCls ON RTRIM(ItemCls.Id) LIKE RTRIM(OperatorItemClsGrant.ItemClsId) + '%'\r\n" +
                            "\t\t\t\t\t\t\t\t\t\t\t\t\t\tWHERE OperatorItemClsGrant.OperId={0}) ", SqlUtil.GetSQLValue(Sess.User.ID));
                }

                if (!op.GrantSupplierFlag)
                {
                    // The item passes if its main supplier or any supplier recorded for it in
                    // ItemSup is granted to the operator.
                    sqlFilter = sqlFilter + string.Format(" and (a.SupplierId IN (SELECT SupplierId FROM dbo.OperatorSupplierGrant WHERE OperId = {0}) or " +
                       "exists(select 1 from ItemSup where ItemId=a.Id and ItemSup.SupplierId IN (SELECT SupplierId FROM dbo.OperatorSupplierGrant WHERE OperId = {0}))) ",
                        SqlUtil.GetSQLValue(Sess.User.ID));
                }
            }
            
            newPs.SqlFilter = sqlFilter;
            return ItemBiz.Proxy.ListByParams(newPs);
        }
    }
}
