/*
 * Line item of a cost adjustment sheet, from table ReceivingCostAdjustEntry (alias a) joined to
 * item b, unit c, item class d and barcode unit e, with order clause a.Sequence. The unit comes
 * from the item's PurchaseUnit, not from the row, so UnitId and UnitName follow the item master.
 * ItemName uses the item name when no barcode name is found, the item name plus the unit in
 * brackets when the barcode name is blank, else the barcode name: item "Milk" with unit "Box" and
 * a blank barcode name gives "Milk(Box)". Quantities, old and new prices and DifferenceAmt are
 * stored columns.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 采购成本调整单子表
    /// </summary>
    [DescAttribute("采购成本调整单子表")]
    [TableAttribute("ReceivingCostAdjustEntry")]
    [JoinTablesAttribute(" left join Item b on b.Id = a.ItemId \r\n                   left join Unit c on c.Id = b.PurchaseUnit\r\n                   left join ItemCls d on d.Id = b.ItemClsId\r\n                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode  ")]
    [OrderByAttribute(" a.Sequence ")]
    public class ReceivingCostAdjustEntry : LanteTec.Model.Entity
    {
        #region 流水号
        /// <summary>
        /// 流水号
        /// </summary>
        [PKAttribute]
        [DescAttribute("流水号")]
        public int FlowId { get; set; }
        #endregion
        #region 单据编号
        /// <summary>
        /// 单据编号
        /// </summary>
        [DescAttribute("单据编号")]
        public string SheetId { get; set; }
        #endregion
        #region 序号
        /// <summary>
        /// 序号
        /// </summary>
        [DescAttribute("序号\t")]
        public int Sequence { get; set; }
        #endregion
        #region 商品编码
        /// <summary>
        /// 商品编码
        /// </summary>
        [DescAttribute("商品编码")]
        public string ItemId { get; set; }
        #endregion
        #region 国际条码
        /// <summary>
        /// 国际条码
        /// </summary>
        [DescAttribute("国际条码")]
        public string Barcode { get; set; }
        #endregion
        #region 商品名称
        /// <summary>
        /// 商品名称
        /// </summary>
        [DeriveAttribute("case when rtrim(e.BarcodeName) is null then b.Name\r\n\t\t\t\t\t    else case when rtrim(e.BarcodeName) = ''\r\n\t\t\t\t\t\t\t    then b.Name + '('+c.Name+')'\r\n\t\t\t\t\t\t\t    else e.BarcodeName\r\n\t\t\t\t\t\t    end\r\n\t\t\t\t    end")]
        [DescAttribute("商品名称")]
        public string ItemName { get; set; }
        #endregion
        #region 商品类别
        /// <summary>
        /// 商品类别
        /// </summary>
        [DeriveAttribute("d.Name")]
        [DescAttribute("商品类别")]
        public string ItemClsName { get; set; }
        #endregion
        #region 单位
        /// <summary>
        /// 单位
        /// </summary>
        [DeriveAttribute("b.PurchaseUnit")]
        [DescAttribute("单位")]
        public string UnitId { get; set; }
        #endregion
        #region 单位
        /// <summary>
        /// 单位
        /// </summary>
        [DeriveAttribute("c.Name")]
        [DescAttribute("单位")]
        public string UnitName { get; set; }
        #endregion
        #region 规格
        /// <summary>
        /// 规格
        /// </summary>
        [DeriveAttribute("b.Size")]
        [DescAttribute("规格")]
        public string Size { get; set; }
        #endregion
        #region 原数量
        /// <summary>
        /// 原数量
        /// </summary>
        [DescAttribute("原数量")]
        public double InReceiveQty { get; set; }
        #endregion
        #region 调整数量
        /// <summary>
        /// 调整数量
        /// </summary>
        [DescAttribute("调整数量")]
        public double AjustReceiveQty { get; set; }
        #endregion
        #region 采购因子
        /// <summary>
        /// 采购因子
        /// </summary>
        [DescAttribute("采购因子")]
        public double UnitFactor { get; set; }
        #endregion
        #region 调整库存数量
        /// <summary>
        /// 调整库存数量
        /// </summary>
        [DescAttribute("调整库存数量")]
        public double ActualQty { get; set; }
        #endregion
        #region 原进价
        /// <summary>
        /// 原进价
        /// </summary>
        [DescAttribute("原进价")]
        public double OldPrice { get; set; }
        #endregion
        #region 新进价
        /// <summary>
        /// 新进价
        /// </summary>
        [DescAttribute("新进价")]
        public double NewPrice { get; set; }
        #endregion
        #region 规格成本单位标识
        /// <summary>
        /// Yields 1 when the join to ItemBarcodeUnit found a row for this row's item and barcode,
        /// otherwise 0, drawing on the same join ItemName uses; the property is a string and,
        /// unlike most fields here, has no DescAttribute. Example: a barcode listed in
        /// ItemBarcodeUnit for the item gives 1, a barcode not listed there gives 0.
        /// </summary>
        [DeriveAttribute("case when e.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set;}
        #endregion
        #region 差额
        /// <summary>
        /// 差额
        /// </summary>
        [DescAttribute("差额")]
        public double DifferenceAmt { get; set; }
        #endregion
        #region 备注
        /// <summary>
        /// 备注
        /// </summary>
        [DescAttribute("备注")]
        public string Memo { get; set; }
        #endregion
    }
}
