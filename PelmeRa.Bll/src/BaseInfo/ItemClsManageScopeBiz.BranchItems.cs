/*
 * Lists the items inside a branch's management scope by calling ItemClsManageScopeDao and
 * converting the result with DbUtil.ConvertTable.
 */
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    public partial class ItemClsManageScopeBiz
    {
        /// <summary>
        /// 机构经营范围内的商品
        /// </summary>
        public virtual DataTable GetScopeItemByBranch(string branchId)
        {
            return DbUtil.ConvertTable(Get<ItemClsManageScopeDao>().GetScopeItemByBranch(branchId));
        }
    }
}
