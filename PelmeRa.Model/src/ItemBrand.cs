/*
 * Maps one row of the ItemBrand table: a brand code and its name, plus four markup rates, one each
 * for wholesale, retail, delivery and member prices.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 商品品牌实体
    /// </summary>
    [Desc("商品品牌")]
    [Table("ItemBrand")]
    public class ItemBrand : Entity
    {
        /// <summary>
        /// 品牌编码
        /// </summary>
        [PK]
        [Desc("品牌编码")]
        public string Id
        {
            // Primary key; no join or Derive is declared, so each field maps to its own column
            // rather than to a joined value.
            get;
            set;
        }

        /// <summary>
        /// 品牌名称
        /// </summary>
        [Title]
        [Desc("品牌名称")]
        public string Name
        {
            // Carries the Title attribute, while Id carries PK.
            get;
            set;
        }

        /// <summary>
        /// 批发加价率
        /// </summary>
        [Desc("批发加价率")]
        public double SalesPriceRate
        {
            get;
            set;
        }

        /// <summary>
        /// 零售加价率
        /// </summary>
        [Desc("零售加价率")]
        public double RetailPriceRate
        {
            get;
            set;
        }

        /// <summary>
        /// 配送加价率
        /// </summary>
        [Desc("配送加价率")]
        public double DeliveryPriceRate
        {
            get;
            set;
        }

        /// <summary>
        /// 会员加价率
        /// </summary>
        [Desc("会员加价率")]
        public double VipPriceRate
        {
            get;
            set;
        }
    }
}
