using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 会员概况-会员表相关数据
    /// </summary>
    [Proc("Vip_Pr_VipOverViewData")]
    public class Vip_Pr_VipOverViewData : StoredProc
    {
        /// <summary>
        /// 报表类型
        /// </summary>
        public string ReportType;
        /// <summary>
        /// 当前门店
        /// </summary>
        public string BranchId;
        /// <summary>
        /// 开卡数或流失数 0开卡数 1流失数
        /// </summary>
        public string tableCls;
        /// <summary>
        /// 当前查询开始时间
        /// </summary>
        public string BeginDate;
        /// <summary>
        /// 当前查询结束时间
        /// </summary>
        public string EndDate;
        /// <summary>
        /// 对比查询开始时间
        /// </summary>
        public string CompareBeginDate;
        /// <summary>
        /// 对比查询结束时间
        /// </summary>
        public string CompareEndDate;
    }
}
