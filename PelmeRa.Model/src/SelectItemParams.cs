namespace PelmeRa.Model
{
    /// <summary>
    /// 通用的请求参数对象
    /// </summary>
    public class SelectItemParams
    {
        // 单据类型
        public string SheetType { get; set; }        
        
        // 批次号
        public string BatchId { get; set; }     
   
        // 操作员
        public string OperId { get; set; }
        
        // 操作员机构
        public string OperBranchId { get; set; }
        
        // 供应商
        public string SupplierId { get; set; }
        
        // 往来客户
        public string CustomerId { get; set; }
        
        // 机构
        public string BranchId { get; set; }
                
        // 数据选项
        public string OptionId { get; set; }
        
        // 商品编号
        public string ItemId { get; set; }
        
        // 国际条码
        public string Barcode { get; set; }
        
        // 助记符
        public string MnemonicCode { get; set; }
        
        // 商品名称
        public string ItemName { get; set; }
        
        // 商品类别
        public string ItemClsId { get; set; }
                
        // 商品品牌
        public string ItemBrandId { get; set; }

        // 会员类别
        public string VipClsId { get; set; }

        // 是否存在商品(0:不存在；1：存在)
        public string IsHasItem { get; set; }

        // 调入机构名称
        public string DCBranchName { get; set; }

        // 清零标志
        public string DayClearFlag { get; set; }

        // 当前页
        public int CurrentPage { get; set; }

        // 每页记录数
        public int PageSize { get; set; }

        // 总记录数
        public int TotalSize { get; set; }

        // sql拼接字符串
        public string SQL;

        // 社区联合键
        public string UnionKey { get; set; }

        /// <summary>
        /// 模式
        /// </summary>
        public string Mode { get; set; }

        /// <summary>
        /// 输入项
        /// </summary>
        public string InputStr { get; set; }
    }
}
