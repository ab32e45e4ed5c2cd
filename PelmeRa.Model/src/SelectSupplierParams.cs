namespace PelmeRa.Model
{
    /// <summary>
    /// 供应商选择请求对象
    /// </summary>
    public class SelectSupplierParams
    {
        // 单据类型
        public string SheetType { get; set; }        
     
        // 操作员
        public string OperId { get; set; }

        // 操作员所属机构
        public string OperBranchId { get; set; }

        // 操作员超级权限标志
        public string OperSuperGrantFlag { get; set; }
        
        // 供应商
        public string SupplierId { get; set; }

        // 供应商区域
        public string SupplierRegionId { get; set; }

        // 助记符
        public string MnemonicCode { get; set; }

        // 数据选项
        public string OptionId { get; set; }

        // 往来户名称
        public string Name { get; set; }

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
