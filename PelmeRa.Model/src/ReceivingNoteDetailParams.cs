namespace PelmeRa.Model
{
    /// <summary>
    /// 收货单明细查询
    /// </summary>
    public class ReceivingNoteDetailParams
    {
        // 开始日期
        public string BeginDate { get; set; }

        // 结束日期
        public string EndDate { get; set; }

        // 商品编码
        public string ItemNO { get; set; }

        // 商品附属编码
        public string ItemSubNO { get; set; }

        // 商品名称
        public string ItemName { get; set; }

        // 往来供应商代码
        public string SupplierNo { get; set; }

        // 单据编号
        public string SheetNO { get; set; }

        // 提交人
        public string OperNO { get; set; }
    }
}
