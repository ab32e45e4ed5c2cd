/*
 * Lists bulk items for a picker, with results narrowed by the user's keyword and tree selection
 * and by branch and operator permissions. OnSqlFilter turns the keyword and tree node into a SQL
 * condition string. OnGetData starts from the filter already in ps.SqlFilter, appends fixed item
 * conditions, then scope and grant restrictions, and passes the result with the pager info to
 * ItemBiz. Every appended fragment begins with " and ", so the starting filter must be a complete
 * condition.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using System;
using System.Linq;


namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// BulkItemPick 的摘要说明
    /// </summary>
    public class BulkItemPickController : PickController<Item>
    {
        /// <summary>
        /// 根据参数生成查询SQL
        /// </summary>
        /// <param name="queryParam">查询条件</param>
        /// <param name="param">请求参数</param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            // Starting with an always-true condition lets every later condition be appended with a
            // leading and.
            string sqlFilter = " 1=1 ";

            #region 关键字查询
            string treeValue = queryParam.TreeValue;
            string treeType = queryParam.TreeType;
            string record = queryParam.FieldValue;
            if (!record.IsEmpty())
            {
                // Doubling single quotes keeps the keyword inside the SQL string literal; O'Neil
                // becomes O''Neil.
                record = record.Replace("'", "''");
                var sqlRecord = " a.Id like '%" + record + "%' ";
                sqlRecord += " or a.MnemonicCode like '%" + record + "%' ";
                sqlRecord += " or a.Name like '%" + record + "%' ";
                // A barcode match counts if the item's own barcode, or any ItemBarcode or
                // ItemBarcodeUnit row for the item, contains the keyword.
                sqlRecord += " or (a.Barcode like '%" + record + "%' or a.Id in (select ItemId from ItemBarcode where Barcode like '%" + record + "%') or a.id in(select ItemId from ItemBarcodeUnit where Barcode like '%" + record + "%')) ";
                sqlFilter += " and (" + sqlRecord + ")";
            }
            #endregion

            #region TreeFilter
            if (!treeValue.IsEmpty())
            {
                // TreeType "0" filters by category and "1" by brand; any other value, including
                // null, filters by supplier.
                if (treeType == "0")
                {
                    //商品分类
                    SqlUtil.AndQLike(ref sqlFilter, "a.ItemClsId", treeValue.VarToStr());
                }
                else if (treeType == "1")
                {
                    //商品品牌
                    SqlUtil.AndQSame(ref sqlFilter, "a.ItemBrandId", treeValue.VarToStr());
                }
                else
                {
                    //供应商查询
                    SqlUtil.AndQSame(ref sqlFilter, "a.SupplierId",  treeValue.VarToStr());
                }
            }
            #endregion

            return sqlFilter;
        }

        protected override object OnGetData(EntityParams ps)
        {
            // Only the pager info and the built filter go into the new EntityParams; other fields
            // of ps are not passed on.
            EntityParams epsParam = new EntityParams();
            epsParam.PagerInfo = ps.PagerInfo;

            //默认参数过滤
            string sqlParamFilter = ps.SqlFilter;

            // ISNULL makes a null ParentId count the same as an empty one, so both are kept as
            // top-level items.
            sqlParamFilter += " and ISNULL(a.ParentId,'')='' ";
            sqlParamFilter += " and a.ItemStatus<>'2' ";
            sqlParamFilter += " and a.BulkItemFlag = '1' ";
            

            //管理范围过滤
            Branch branch = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
            if (!string.IsNullOrEmpty(branch.ManageScope))
            {
                // Doubled braces make string.Format emit a literal {where}. The scope admits
                // listed items plus items whose parent is listed.
                sqlParamFilter += string.Format(@" and a.id in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' UNION ALL select Id from Item where ParentId in (select ItemId from BranchManageScopeEntry {{where}} ScopeId='{0}' )) ", branch.ManageScope.Replace("'", "''"));
            }

            //操作员权限过滤
            Operator oper = OperatorBiz.Proxy.Load(Sess.User.ID);
            // Operators with the super grant skip both checks; otherwise each missing flag adds
            // its own restriction.
            if (!oper.SuperGrantFlag)
            {
                if (!oper.GrantItemClsFlag)
                {
                    // A granted category also covers every category whose trimmed Id starts with
                    // it, so a grant on "01" admits "0102".
                    sqlParamFilter += string.Format(@" and a.ItemClsId IN (SELECT DISTINCT ItemCls.Id FROM dbo.OperatorItemClsGrant 
																	LEFT JOIN dbo.ItemCls ON RTRIM(ItemCls.Id) LIKE RTRIM(OperatorItemClsGrant.ItemClsId) + '%'
																	WHERE OperatorItemClsGrant.OperId={0}) ", SqlUtil.GetSQLValue(Sess.User.ID));
                }
                if (!oper.GrantSupplierFlag)
                {
                    sqlParamFilter += string.Format(@" and a.SupplierId IN (SELECT SupplierId FROM dbo.OperatorSupplierGrant WHERE OperId = {0}) ", SqlUtil.GetSQLValue(Sess.User.ID));
                }
            }

            //设定默认参数过滤
            epsParam.SqlFilter = sqlParamFilter;

            return ItemBiz.Proxy.ListByParams(epsParam);
        }
    }
}
