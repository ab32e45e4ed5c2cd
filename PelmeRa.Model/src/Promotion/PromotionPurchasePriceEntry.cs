/*
 * Maps one line of the promotion purchase price sheet: an item and barcode with purchase and sales
 * promotion date ranges, and original and promotion purchase and retail prices. The joined name,
 * unit, size and valuation flag come with it. Names and units prefer the ItemBarcodeUnit row for
 * the line's barcode over the item's base data, the same derivation PromotionMarginEntry uses.
 * CommonRate and PromotionRate recompute gross margin percentages from the stored prices on every
 * read and ignore assignments.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.Promotion
{
    /// <summary>
    /// 促销进价单子项
    /// </summary>
    [Table("PromotionPurchasePriceEntry"), JoinTables(" left join Item b on b.Id = a.ItemId\r\n                   left join Unit c on c.Id = b.UnitId\r\n                   left join ItemBarcodeUnit g on g.ItemId=a.ItemId and g.Barcode=a.Barcode \r\n                   left join Unit h on h.Id = g.UnitId  ")]
    public class PromotionPurchasePriceEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号"), PK]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号"), Derive("a.SheetId")]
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
        /// 商品名称
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(g.BarcodeName) is null then b.Name
					    else case when rtrim(g.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else g.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位"), Derive(@"case when rtrim(g.BarcodeName) is null then c.Id
					     else h.Id
				    end")]
        public string UnitId { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位"), Derive(@"case when rtrim(g.BarcodeName) is null then c.Name
					     else h.Name
				    end")]
        public string UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格"), Derive("b.Size")]
        public string Size { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        [Desc("计价方式"), Derive("b.ValuationFlag")]
        public string ValuationFlag { get; set; }

        /// <summary>
        /// 进价开始日期
        /// </summary>
        [Desc("进价开始日期")]
        public DateTime PurchaseBeginDate { get; set; }

        /// <summary>
        /// 进价结束日期
        /// </summary>
        [Desc("进价结束日期")]
        public DateTime PurchaseEndDate { get; set; }

        /// <summary>
        /// 售价开始日期
        /// </summary>
        [Desc("售价开始日期")]
        public DateTime SalesBeginDate { get; set; }

        /// <summary>
        /// 售价结束日期
        /// </summary>
        [Desc("售价结束日期")]
        public DateTime SalesEndDate { get; set; }

        /// <summary>
        /// 进货价
        /// </summary>
        [Desc("进货价")]
        public double HidActualPrice { get; set; }


        /// <summary>
        /// 原进价
        /// </summary>
        [Desc("原进价")]
        public double PurchasePrice { get; set; }

        /// <summary>
        /// 促销进价
        /// </summary>
        [Desc("促销进价")]
        public double NewPurchasePrice { get; set; }

        /// <summary>
        /// 原售价
        /// </summary>
        [Desc("原售价")]
        public double RetailPrice { get; set; }

        /// <summary>
        /// 促销售价
        /// </summary>
        [Desc("促销售价")]
        public double NewRetailPrice { get; set; }

        /// <summary>
        /// 普通毛利率
        /// </summary>
        [Desc("普通毛利率%"), Calc]
        public double CommonRate
        {
            // Gross margin on the original prices is (RetailPrice - PurchasePrice) / RetailPrice *
            // 100. For example, retail 10 with purchase 8 gives 20, and retail 10 with purchase 12
            // gives -20.
            get
            {
                double rate = 0.0;
                // This zero check does not decide the result, because the separate if/else below
                // always runs and sets rate on both paths.
                if (ZalvoRa.Core.BaseUtil.Dequal(RetailPrice, 0, 4))
                {
                    rate = 0.0;
                }
                // Requires a positive retail price, which also keeps the division from being by
                // zero, and a non-zero purchase price. So a purchase price of 0 yields 0 rather
                // than 100, and a negative retail price yields 0.
                if ((RetailPrice > 0) && !ZalvoRa.Core.BaseUtil.Dequal(PurchasePrice, 0, 4))
                {
                    rate = (RetailPrice - PurchasePrice) / RetailPrice * 100;
                }
                else
                {
                    rate = 0.0;
                }

                return rate;
            }
            // Assignments are dropped, so the rate always reflects the current prices.
            set
            {
            }
        }
        /// <summary>
        /// 促销毛利率
        /// </summary>
        [Desc("促销毛利率%"), Calc]
        public double PromotionRate
        {
            // Same formula on the promotion prices: NewRetailPrice 8 with NewPurchasePrice 6 gives
            // 25. Here the zero check on NewRetailPrice is chained with else if, so it settles the
            // result at 0 by itself.
            get
            {
                double rate = 0.0;
                if (ZalvoRa.Core.BaseUtil.Dequal(NewRetailPrice, 0, 4))
                {
                    rate = 0; 
                }
                else if ((NewRetailPrice > 0) && !ZalvoRa.Core.BaseUtil.Dequal(NewPurchasePrice, 0, 4))
                {
                    rate = (NewRetailPrice - NewPurchasePrice) / NewRetailPrice * 100;
                }
                else
                {
                    rate = 0.0;
                }

                return rate;
            }
            // Assignments are dropped here too.
            set
            {
            }
        }
    }
}
