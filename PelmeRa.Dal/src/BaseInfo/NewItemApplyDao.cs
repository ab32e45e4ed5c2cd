/*
 * Computes the next application serial as the largest whole-number FlowId plus one. Values that
 * are not numeric or that contain a dot are skipped, and an empty table yields 1.
 */
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    /// <summary>
    /// 新品申请数据持久化
    /// </summary>
    public class NewItemApplyDao : BaseDao
    {
        /// <summary>
        /// 新申请的流水号: 现有数字流水号最大值加一
        /// </summary>
        public string GetFlowId()
        {
            return BaseUtil.VarToStr(this.Context.GetScalar("select isnull(max(cast(FlowId as bigint)),0)+1 from NewItemApply where isnumeric(FlowId)=1 and charindex('.',FlowId)=0"));
        }
    }
}
