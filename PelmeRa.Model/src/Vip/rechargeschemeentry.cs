/*
 * Maps RechargeSchemeEntry rows, the items attached to a recharge scheme through SheetId,
 * restricted by the user filter to rows with RechargeType '0'. Name, unit name and retail price
 * prefer the ItemBarcodeUnit row matched on both item and barcode. They fall back to the item's
 * own data when that row is missing or its field is blank after trimming. For example, an item
 * whose own unit is "piece", listed under a case barcode, shows the case barcode's unit and price.
 * UnitId always comes from the item itself, b.UnitId.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    /// <summary>
    /// 充值套餐赠送商品资料表
    /// </summary>
    [Desc("充值方案明细")]
    [Table("RechargeSchemeEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = b.UnitId
                   LEFT JOIN ItemBarcodeUnit  f on f.ItemId=a.ItemId and f.Barcode=a.Barcode 
                   LEFT JOIN Unit g  ON f.UnitId = g.id")]
    [UserFilter("a.RechargeType='0'")]
    public class RechargeSchemeEntry : Entity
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
        public string Sequence { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive(@" case when isnull(rtrim(f.BarcodeName),'') = '' then b.Name
					else  f.BarcodeName
						end ")]
        public string ItemName { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("b.UnitId")]
        public string UnitId { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [Desc("单位")]
        [Derive(@" case when isnull(rtrim(f.Barcode),'') = '' then c.Name
					else  g.Name
						end ")]
        public string UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Derive(@" case when isnull(rtrim(f.Barcode),'') = '' then b.RetailPrice
					else  f.RetailPrice
						end ")]
        public double ReferReatailPrice { get; set; }

        /// <summary>
        /// 服务次数
        /// </summary>
        [Desc("服务次数")]
        public string UseCounter { get; set; }

        /// <summary>
        /// 全场限制赠送数量
        /// </summary>
        [Desc("全场限制赠送数量")]
        public string LimitQuantity { get; set; }


        /// <summary>
        /// Stored column with no Derive, so no total is computed here from price, counts or
        /// quantity; the value is whatever was written to the row.
        /// </summary>
        [Desc("总价")]
        public double SubAmt { get; set; }


        /// <summary>
        /// Stored per entry, unlike ReferReatailPrice, which is re-derived from the current item or
        /// barcode price each time the row is read.
        /// </summary>
        [Desc("实际售价")]
        public double ActualPrice { get; set; }

        /// <summary>
        /// 赠送类型
        /// </summary>
        [Desc("赠送类型")]
        public string RechargeType { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        [Desc("有效期")]
        public int Validate { get; set; }
    }
}
