using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal;

namespace PelmeRa.Bll.SysManagement
{
    public partial class OperatorBiz
    {
        /// <summary>
        /// 操作员有配送权限的机构(FlowId, BranchId, BranchName)
        /// </summary>
        public virtual DataTable GetDeliveryBranchGrant(string operId)
        {
            return DbUtil.ConvertTable(Get<OperatorDao>().GetDeliveryBranchGrant(operId));
        }
    }
}
