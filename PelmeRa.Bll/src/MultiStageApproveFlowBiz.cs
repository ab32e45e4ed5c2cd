using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 单据多级审核流水 业务逻辑
    /// </summary>
    public partial class MultiStageApproveFlowBiz : EntityBiz<MultiStageApproveFlowBiz, MultiStageApproveFlow>
    {
    }
}
