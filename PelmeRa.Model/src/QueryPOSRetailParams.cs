namespace PelmeRa.Model
{
    /// <summary>
    /// POS流水查询请求对象
    /// </summary>
    public class QueryPOSRetailParams
    {
        // 报表编号
        public string RptId { get; set; }
       
        // 操作员ID
        public string OperId { get; set; }

        // 起始日期
        public string BeginDate { get; set; }
       
        // 截止日期
        public string EndDate { get; set; }

        // 机构
        public string BranchId { get; set; }

        // 当前页
        public int CurrentPage { get; set; }

        // 每页记录数
        public int PageSize { get; set; }

        // 总记录数
        public int TotalSize { get; set; }
    }
}
