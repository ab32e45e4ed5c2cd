namespace PelmeRa.Model.Params
{
    /// <summary>
    /// 手机短信参数
    /// </summary>
    public class QueryMsgParams
    {
        /// <summary>
        /// Search conditions and paging state for the SMS query. TotalSize is filled with the
        /// number of matching rows, and CurrentPage, PageSize and TotalSize are fields rather than
        /// properties.
        /// </summary>
        public string RptId { get; set; }

        public string MsgUserNo { get; set; }

        public string OperBranchId { get; set; }

        public string OperSuperGrantFlag { get; set; }

        public string Mobile { get; set; }

        /// <summary>
        /// Send and range dates are plain strings, so their format is whatever the caller passes.
        /// </summary>
        public string SendDate { get; set; }

        public string BeginDate { get; set; }

        public string EndDate { get; set; }

        public string SendStatus { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public string OperId { get; set; }

        /// <summary>
        /// 机构
        /// </summary>
        public string BranchId { get; set; }

        /// <summary>
        /// 机构区域
        /// </summary>
        public string BranchRegionId { get; set; }

        /// <summary>
        /// 机构属性
        /// </summary>
        public string BranchClsId { get; set; }

        /// <summary>
        /// 当前页数
        /// </summary>
        public int CurrentPage;

        /// <summary>
        /// 每页显示条数
        /// </summary>
        public int PageSize;

        /// <summary>
        /// 符合条件总条数
        /// </summary>
        public int TotalSize;
    }
}
