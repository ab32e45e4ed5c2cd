using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// 商品类别
    /// </summary>
    [DataContract]
    public class ItemClsEntity
    {
        /// <summary>
        /// 商品类别
        /// </summary>
        [DataMember]
        public string ItemClsId { get; set; }
        /// <summary>
        /// 类别名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 父级类别
        /// </summary>
        [DataMember]
        public string ParentId { get; set; }
        /// <summary>
        /// 类别级数
        /// </summary>
        [DataMember]
        public int Level { get; set; }
        /// <summary>
        /// 底级类别标志
        /// </summary>
        [DataMember]
        public string BottomClsFlag { get; set; }
        /// <summary>
        /// 类别提成率
        /// </summary>
        [DataMember]
        public double CommissionRate { get; set; }

        /// <summary>
        /// 功能:A新建,E修改
        /// </summary>
        [DataMember]
        public string Func { get; set; }
        /// <summary>
        /// 销售标志
        /// </summary>
        [DataMember]
        public string PosSale { get; set; }
        /// <summary>
        /// 允许负库存销售
        /// </summary>
        [DataMember]
        public string StockNegative { get; set; }
        /// <summary>
        /// 排序级别
        /// </summary>
        [DataMember]
        public int SortLevel { get; set; }
        /// <summary>
        /// 厨房打印（0允许 1不允许）
        /// </summary>
        [DataMember]
        public string PosKitchenPrint { get; set; }
        /// <summary>
        /// 商品查询标志 0查询 1不查询
        /// </summary>
        [DataMember]
        public string EnquiryFlag { get; set; }
        /// <summary>
        /// 销售价格加成率
        /// </summary>
        [DataMember]
        public double SalesPriceRate { get; set; }
        /// <summary>
        /// 零售价格加成率
        /// </summary>
        [DataMember]
        public double RetailPriceRate { get; set; }
        /// <summary>
        /// 配送价格加成率
        /// </summary>
        [DataMember]
        public double DeliveryPriceRate { get; set; }
        /// <summary>
        /// 会员价格成绩率
        /// </summary>
        [DataMember]
        public double VipPriceRate { get; set; } 
    }
}
