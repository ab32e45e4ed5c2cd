namespace PelmeRa.Model
{
    /// <summary>
    /// 打印商品选择的请求参数对象
    /// </summary>
    public class SelectPrintItemParams
    {
        // 操作员编码
        public string OperId { get; set; }

        // 操作员机构
        public string OperBranchId { get; set; }

        // 机构
        public string BranchId { get; set; }
                
        // 数据选项
        public string OptionId { get; set; }
        
        // 商品编号
        public string ItemId { get; set; }
        
        // 国际条码
        public string Barcode { get; set; }
        
        // 商品名称
        public string ItemName { get; set; }        
        
        // 助记符
        public string MnemonicCode { get; set; }

        // 商品类别
        public string ItemClsId { get; set; }
                
        // 商品品牌
        public string ItemBrandId { get; set; }
        
        // 供应商
        public string SupplierId { get; set; }
        
        // 当前页
        public int CurrentPage { get; set; }

        // 每页记录数
        public int PageSize { get; set; }

        // 总记录数
        public int TotalSize { get; set; }
    }
}
