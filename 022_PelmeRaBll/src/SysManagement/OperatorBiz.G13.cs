using System.Data;
using PelmeRa.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Bll.SysManagement
{
    public partial class OperatorBiz
    {
        /// <summary>
        /// 全部业务员
        /// </summary>
        public virtual DataTable GetAllSalesMan()
        {
            return DbUtil.ConvertTable(Get<OperatorDao>().GetAllSalesMan());
        }
    }
}
