using System.Collections.Generic;

namespace ElleRio.Api
{
    /// <summary>
    /// SearchParam holds the search conditions as name-value pairs.
    /// </summary>
    public class GetCustomerListByParamRequest
    {
        /// <summary>
        /// 操作员ID
        /// </summary>
        public string OperId { get; set; }
        /// <summary>
        /// 操作员所属门店
        /// </summary>
        public string OperBranchId { get; set; }
        /// <summary>
        /// 客户列表搜索PAD门店
        /// </summary>
        public string BranchId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string SheetType { get; set; }
        /// <summary>
        /// 根据条件查询参数
        /// </summary>
        public Dictionary<string, string> SearchParam { get; set; }
    }
}
