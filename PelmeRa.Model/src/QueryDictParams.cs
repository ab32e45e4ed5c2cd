namespace PelmeRa.Model
{
    /// <summary>
    /// 数据字典查询参数对象
    /// </summary>
    public class QueryDictParams
    {
        // 操作员ID
        public string OperId { get; set; }

        // 操作员机构
        public string OperBranchId { get; set; }

        // 操作员超级权限标识
        public string OperSuperGrantFlag { get; set; }

        // 类型
        public string OptionId { get; set; }
       
        // 名称
        public string OptionName { get; set; }

        // 查询条件
        public string Param { get; set; }
        
        // 当前页
        public int CurrentPage { get; set; }

        // 每页记录数
        public int PageSize { get; set; }

        // 总记录数
        public int TotalSize { get; set; }
    }
}
