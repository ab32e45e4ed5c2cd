namespace ElleRio.Api
{
    /// <summary>
    /// Despite the Response suffix, the comments mark BranchId and sheetType as required inputs.
    /// </summary>
    public class GetBranchSearchResponse
    {
        /// <summary>
        /// 操作员Id
        /// </summary>
        public string operId
        {
            get;
            set;
        }
        /// <summary>
        /// 操作员所属门店id
        /// </summary>
        public string operBranchId
        {
            get;
            set;
        }
        /// <summary>
        /// 必填-操作店Id
        /// </summary>
        public string BranchId
        {
            get;
            set;
        }
        /// <summary>
        /// 必填-单据类型
        /// </summary>
        public string sheetType
        {
            get;
            set;
        }
        /// <summary>
        /// 搜索门店Id
        /// </summary>
        public string searchBranchId
        {
            get;
            set;
        }
        /// <summary>
        /// 搜索门店名称
        /// </summary>
        public string searchBranchName
        {
            get;
            set;
        }
    }
}
