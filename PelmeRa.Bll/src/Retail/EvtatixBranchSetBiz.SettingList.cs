/*
 * Lists, clears and updates branch settings by forwarding to EvtatixBranchSetDao and converting
 * list results into a DataTable. UpdateMaxFlowId records progress keyed by branch, customer id and
 * POS id.
 */
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal.Retail;

namespace PelmeRa.Bll.Retail
{
    public partial class EvtatixBranchSetBiz
    {
        /// <summary>
        /// 各机构的设置(默认设置 '*' 除外)
        /// </summary>
        public virtual DataTable GetEvtatixBranchSetDataList()
        {
            return DbUtil.ConvertTable(Get<EvtatixBranchSetDao>().GetEvtatixBranchSetDataList());
        }

        /// <summary>
        /// 清空设置, 保存前重写全部行
        /// </summary>
        public virtual void DeleteEvtatixBranchSet()
        {
            // Takes no key, so the clear is not limited to one branch; a save is meant to call it
            // before rewriting the full set.
            Get<EvtatixBranchSetDao>().DeleteEvtatixBranchSet();
        }

        /// <summary>
        /// 记下机构收银机已上传的最大流水号
        /// </summary>
        public virtual void UpdateMaxFlowId(string branchId, string evtatixCustId, string posId)
        {
            Get<EvtatixBranchSetDao>().UpdateMaxFlowId(branchId, evtatixCustId, posId);
        }
    }
}
