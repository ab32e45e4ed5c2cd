/*
 * Reads one branch's settings: the branch id goes to EvtatixBranchSetDao, and the result is
 * converted into a DataTable by DbUtil.ConvertTable.
 */
using System.Data;
using PelmeRa.Dal.Retail;
using PelmeRa.Model.Retail;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Retail
{
    public partial class EvtatixBranchSetBiz : EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>
    {
        /// <summary>
        /// 门店的淘电设置
        /// </summary>
        public virtual DataTable GetEvtatixBranchSetData(string branchId)
        {
            return DbUtil.ConvertTable(Get<EvtatixBranchSetDao>().GetEvtatixBranchSetData(branchId));
        }
    }
}
