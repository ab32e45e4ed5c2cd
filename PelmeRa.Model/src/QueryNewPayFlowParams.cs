namespace PelmeRa.Model
{
    /// <summary>
    /// 支付流水查询请求对象
    /// </summary>
    public class QueryNewPayFlowParams
    {
        // 报表编号
        public string RptId { get; set; }

        // 报表类型
        public string ReportType { get; set; }
       
        // 起始日期
        public string BeginDate { get; set; }
       
        // 截止日期
        public string EndDate { get; set; }

        // 起始时间
        public string BeginTime { get; set; }

        // 截止时间
        public string EndTime { get; set; }

        // 日期模式
        public string DateModel { get; set; }

        // 操作员ID
        public string OperId { get; set; }

        // 机构
        public string BranchId { get; set; }

        // 操作员机构
        public string OperBranchId { get; set; }

        // 操作员超级权限标识
        public string OperSuperGrantFlag { get; set; }

        // 收银员
        public string CashierId { get; set; }

        // 单据编号
        public string SheetId { get; set; }

        // 非业务单据
        public string NonBusinessItem { get; set; }

        // 支付方式
        public string PayFlag { get; set; }

        // 会员
        public string VipId { get; set; }

        // 会员类别
        public string VipClsId { get; set; }

        // 会员卡号
        public string CardId { get; set; }

        // 日期类型
        public string DateType { get; set; }

        // 当前页
        public int CurrentPage { get; set; }

        // 每页记录数
        public int PageSize { get; set; }

        // 总记录数
        public int TotalSize { get; set; }

        // 业务单据号
        public string BusinessOrderNo { get; set; }
    }
}
