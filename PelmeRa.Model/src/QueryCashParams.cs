namespace PelmeRa.Model
{
    /// <summary>
    /// 查询参数实体
    /// BranchId 机构代码
    /// BeginDate 开始日期
    /// EndDate	结束日期
    /// SheetId	单号
    /// OperId	操作员
    /// OperBranchId 操作员所在机构号
    /// OperSuperGrantFlag 操作员是否是超级授权操作员
    /// PaymentAccountNo 现金付款账户
    /// HandlerId 经手人
    /// DepositItemId 存款机
    /// </summary>
    public class QueryCashParams
    {
        /// <summary>
        /// 机构代码
        /// </summary>
        public string BranchId { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string BeginDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 单号
        /// </summary>
        public string SheetId { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string OperId { get; set; }
        /// <summary>
        /// 操作员所在机构号
        /// </summary>
        public string OperBranchId { get; set; }
        /// <summary>
        /// 操作员是否是超级授权操作员
        /// </summary>
        public string OperSuperGrantFlag { get; set; }
        /// <summary>
        /// 现金付款账户
        /// </summary>
        public string PaymentAccountNo { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public string HandlerId { get; set; }
        /// <summary>
        /// 存款机
        /// </summary>
        public string DepositItemId { get; set; } 
    }
}
