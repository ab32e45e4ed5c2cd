using LanteTec.Model;

namespace PelmeRa.Model.Vip {
    /// <summary>
    /// 充值套餐限定的商品品类品牌
    /// </summary>
    [Desc("充值赠送限定品类")]
    [Table("RechargeAmountlimit")]
    [JoinTables(@" left join ItemCls b on a.KeyValue=b.Id
                   left join ItemBrand c on a.KeyValue=c.Id 
                   left join Item d on a.KeyValue = d.Id")]
    public class RechargeAmountLimit : Entity {

        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 充值套餐ID
        /// </summary>
        [Desc("充值套餐编号")]
        public string RechargeSchemeId { get; set; }

        /// <summary>
        /// 赠送限定类型编码
        /// </summary>
        public string KeyType { get; set; }

        /// <summary>
        /// 赠送限定类型名称
        /// </summary>
        public string KeyTypeName { get; set; }

        /// <summary>
        /// 商品品类品牌Id
        /// </summary>
        public string KeyValue { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Desc("名称")]
        [Derive(@"case when a.KeyType='2' then c.Name 
                       when a.KeyType='3' then b.Name 
                    else d.Name end ")]
        public string KeyValueName { get; set; }

        /// <summary>
        /// 商品条码
        /// </summary>
        [Desc("商品条码")]
        public string KeyValueBarcode { get; set; }
    }
}
