/*
 * Maps one goods-request line to table EnquiryRequestEntry, taking barcode, name, origin, size,
 * delivery price, member price and sell way from Item, the unit name from Unit, and three values
 * through its header EnquiryRequest D: stock at D.DCBranchId, stock at D.BranchId, and the minimum
 * and maximum quantities from the EnquiryTemplateEntry row for the same item in the header's
 * template. D is an inner join, so the line is returned only when its header exists; the other
 * joins are left joins, so missing stock or template rows give NULL for those columns.
 * ReferenceProfit is worked out in C# from the stored RetailPrice and ActualPrice.
 */
using System;
using LanteTec.Model;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 要货申请单子表
    /// </summary>
    [Desc("要货申请单子表")]
    [Table("EnquiryRequestEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId  
                   INNER JOIN EnquiryRequest D ON A.SheetId=D.Id
		           LEFT JOIN Stock F ON F.BranchId=D.DCBranchId AND F.ItemId=A.ItemId 
                   left join Stock k on k.BranchId=D.BranchId and k.ItemId=a.ItemId 
                   left join EnquiryTemplateEntry e on e.ItemId = a.ItemId and D.TemplateId = e.TemplateId ")]
    public class EnquiryRequestEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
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
        /// 产地
        /// </summary>
        [Desc("产地")]
        [Derive("b.ProductPlace")]
        public string ProductPlace { get; set; }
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
        /// 要货数量
        /// </summary>
        [Desc("要货数量")]
        public double EnquiryQty { get; set; }

        /// <summary>
        /// 配送规格
        /// </summary>
        [Desc("配送规格")]
        public double UnitFactor { get; set; }

        /// <summary>
        /// 库存单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }

        /// <summary>
        /// 件数
        /// </summary>
        [Desc("件数")]
        public double PieceQty { get; set; }

        /// <summary>
        /// 配送价
        /// </summary>
        [Desc("配送价")]
        [Derive("b.DeliveryPrice")]
        public double DeliveryPrice { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public double ActualPrice { get; set; }

        /// <summary>
        /// 件价
        /// </summary>
        [Desc("件价")]
        public double PiecePrice { get; set; }

        /// <summary>
        /// 零售参考毛利率
        /// </summary>
        [Desc("零售参考毛利率")]
        [Calc]
        public string ReferenceProfit
        {
            // Margin of the unit price against the retail price, (RetailPrice - ActualPrice) /
            // RetailPrice, returned as a percent string with two decimals; RetailPrice here is the
            // line's own stored column, not a joined price.
            get
            {
                // Default kept when either guard fails; it is the plain string '0', not a
                // percentage such as '0.00%', so callers see two formats.
                string ReturnValue = "0";
                // RetailPrice > 0 keeps the division away from a zero or negative denominator;
                // when BaseUtil.Dequal(ActualPrice, 0, 4) is true the line also yields '0', so a
                // line with no unit price shows '0' rather than a full-margin percentage.
                if (RetailPrice > 0 && !BaseUtil.Dequal(Convert.ToDouble(ActualPrice), 0, 4))
                {
                    // Example: RetailPrice 10 and ActualPrice 8 give (10 - 8) / 10 = 0.2, shown as
                    // about '20.00%'; ActualPrice 12 gives -0.2, a negative margin. The 'p2'
                    // format follows the current culture's percent symbol and spacing.
                    ReturnValue = ((RetailPrice - Convert.ToDouble(ActualPrice)) / RetailPrice).ToString("p2");
                }
                else
                {
                    ReturnValue = "0";
                }
                return ReturnValue;
            }
            // Assignments are discarded, so the getter's calculation is the only source of this
            // value.
            set { }
        }

        /// <summary>
        /// 会员价
        /// </summary>
        [Desc("会员价")]
        [Derive("b.VipPrice")]
        public double VipPrice { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt { get; set; }

        /// <summary>
        /// 到货数量
        /// </summary>
        [Desc("到货数量")]
        public double ReceivedQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        public double RetailPrice { get; set; }

        /// <summary>
        /// 配送中心可订数量
        /// </summary>
        [Desc("配送中心可订数量")]
        public double MaxEnquiryQty { get; set; }

        /// <summary>
        /// 配送中心库存数量
        /// </summary>
        [Desc("配送中心库存数量")]
        [Derive("F.StockQty")]
        public double StockQty { get; set; }

        /// <summary>
        /// 要货机构库存数量
        /// </summary>
        [Desc("要货机构库存数量")]
        [Derive("k.StockQty")]
        public double EnquiryStockQty { get; set; }

        /// <summary>
        /// 最小要货数量
        /// </summary>
        [Desc("最小要货数量")]
        [Derive("e.MinActualQty")]
        [Precision(3)]
        public double MinActualQty { get; set; }

        /// <summary>
        /// 最大要货数量
        /// </summary>
        [Desc("最大要货数量")]
        [Derive("e.MaxActualQty")]
        [Precision(3)]
        public double MaxActualQty { get; set; }

        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式")]
        [Derive("b.SellWay")]
        public string SellWay { get; set; }

        /// <summary>
        /// 日均销量
        /// </summary>
        [Desc("日均销量")]
        public double DMS { get; set; }

        /// <summary>
        /// 要货在途
        /// </summary>
        [Desc("要货在途")]
        public double InTransferQty { get; set; }

        /// <summary>
        /// 配送在途
        /// </summary>
        [Desc("配送在途")]
        public double InDeliveryQty { get; set; }

        /// <summary>
        /// 赠送标志
        /// </summary>
        [Desc("赠送标志")]
        [CharBool]
        public bool GiveFlag { get; set; }
    }
}
