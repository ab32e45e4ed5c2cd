/*
 * Holds one item price row for a league grade. The joins add the grade name, the item's name,
 * barcode, unit, size and its reference prices, which are typed as strings here, and the
 * price-type name from the CustomerItemPrice_PriceFlag dictionary. DeliveryRate is worked out from
 * DeliveryPrice and the item's PurchasePrice each time it is read, and values assigned to it are
 * dropped.
 */
using System;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 加盟等级价格管理（根据加盟商）
    /// </summary>
    [Desc("加盟等级价格管理")]
    [Table("LeagueGradeItemPrice")]
    [JoinTables(@" left join LeagueGrade c on c.Id =a.LeagueGradeId
                   left join Item b on b.Id = a.ItemId  
                   left join Unit d on d.Id = b.UnitId
                   left join Dict:CustomerItemPrice_PriceFlag y on y.Id = a.PriceFlag")]
    public class LeagueGradeItemPrice : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 加盟商
        /// </summary>
        [Desc("加盟商编码")]
        public string LeagueGradeId { get; set; }
        /// <summary>
        /// 加盟商
        /// </summary>
        [Derive("c.Name")]
        [Desc("加盟商名称")]
        public string LeagueGradeIdName { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Derive("b.Name")]
        [Desc("商品名称")]
        public string ItemName { get; set; }
        /// <summary>
        /// 条码
        /// </summary>
        [Derive("b.Barcode")]
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Derive("b.UnitId")]
        [Desc("单位")]
        public string UnitId { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("d.Name")]
        public string UnitName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [Derive("b.Size")]
        [Desc("规格")]
        public string Size { get; set; }
        /// <summary>
        /// 批发价
        /// </summary>
        [Derive("b.SalesPrice")]
        [Desc("批发价")]
        public string SalesPrice { get; set; }

        /// <summary>
        /// 配送价
        /// </summary>
        [Derive("b.DeliveryPrice")]
        [Desc("配送价")]
        public string DeliveryPriceFromItem { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        [Derive("b.RetailPrice")]
        [Desc("零售价")]
        public string RetailPrice { get; set; }

        /// <summary>
        /// 进价
        /// </summary>
        [Derive("b.PurchasePrice")]
        [Desc("进价")]
        public string PurchasePrice { get; set; }
        /// <summary>
        /// 价格类型
        /// </summary>
        [Desc("价格类型")]
        public string PriceFlag { get; set; }
        /// <summary>
        /// 价格类型
        /// </summary>
        [Desc("价格类型")]
        [Derive("y.name")]
        public string CustomerItemPrice_PriceFlag { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        [Desc("折扣")]
        public double Discount { get; set; }

        /// <summary>
        /// 优惠价
        /// </summary>
        [Desc("配送价")]
        public double PreferentialPrice { get; set; }
        /// <summary>
        /// 配送价
        /// </summary>
        [Desc("配送价")]
        [Derive("DeliveryPrice")]
        public double DeliveryPrice { get; set; }

        /// <summary>
        /// DeliveryRate 配送毛利率
        /// </summary>
        [Calc]
        [Desc("配送毛利率")]
        public string DeliveryRate
        {
            // Computes (DeliveryPrice − purchase price) / DeliveryPrice as a percentage with two
            // decimals. For example, DeliveryPrice 10 and PurchasePrice "8" give 2 / 10 = 0.2,
            // shown as "20.00%" under the invariant culture. The exact text of "p2" depends on the
            // current culture.
            get
            {
                // Returned when DeliveryPrice is zero or negative, or when Dequal treats the
                // purchase price as zero. It is plain "0" with no percent sign, unlike computed
                // results.
                string rate = "0";
                //4位精度用于比较。
                if (DeliveryPrice > 0 && !BaseUtil.Dequal(Convert.ToDouble(PurchasePrice), 0, 4))
                {
                    rate = ((DeliveryPrice - Convert.ToDouble(PurchasePrice)) / DeliveryPrice).ToString("p2");
                }
                // Rebuilt on every read, so it follows later changes to DeliveryPrice or
                // PurchasePrice.
                return rate;
            }
            // Empty setter: any value assigned is discarded.
            set
            {
            }
        }
    }
}
