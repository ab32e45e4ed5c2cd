namespace PelmeRa.Model
{
    /// <summary>
    /// 通用的请求参数对象
    /// </summary>
    public class GetItemByClsParams
    {
        // 单据编号
        public string SheetId;

        // 单据类型
        public string SheetType;

        // 商品编号
        public string ItemId { get; set; }

        // 国际条码
        public string Barcode { get; set; }

        // 助记符
        public string MnemonicCode { get; set; }

        // 商品名称
        public string ItemName { get; set; }

        // 商品类别
        public string ItemClsIdStr;

        // 商品类别ID
        public string ItemClsId;

        // 商品品牌
        public string ItemBrandId { get; set; }
        
        // 操作员编号
        public string OperId { get; set; }

        // 当前页
        public int CurrentPage;

        // 每页记录数
        public int PageSize;

        // 总记录数
        public int TotalSize;

        // sql字符串
        public string SQL;

    }
}
