using LanteTec.Model;

namespace PelmeRa.Model.Purchase
{
    /// <summary>
    /// 直配订单子表
    /// </summary>
    [Desc("直配订单子表")]
    [Table("DirectDeliveryOrderEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join Branch e on e.Id = a.BranchId  ")]
    public class DirectDeliveryOrderEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号")]
        [PK]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public int Sequence { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        public string UnitId { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        /// <summary>
        /// 采购数量
        /// </summary>
        [Desc("采购数量")]
        public double PurchaseQty { get; set; }

        /// <summary>
        /// 采购规格
        /// </summary>
        [Desc("采购规格")]
        public double UnitFactor { get; set; }

        /// <summary>
        /// 库存单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }

        /// <summary>
        /// 进货价
        /// </summary>
        [Desc("进货价")]
        public double ActualPrice { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt { get; set; }

        /// <summary>
        /// 收货数量
        /// </summary>
        [Desc("收货数量")]
        public double ReceivedQty { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        [Desc("税率")]
        public double TaxRate { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        [Desc("门店")]
        public string BranchId { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        [Desc("门店")]
        [Derive("e.Name")]
        public string BranchName { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
