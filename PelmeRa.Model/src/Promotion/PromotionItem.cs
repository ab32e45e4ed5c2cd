using LanteTec.Model;

namespace PelmeRa.Model.Promotion
{
    /// <summary>
    /// 促销 model
    /// </summary>
    public class PromotionItem : Entity
    {
        #region 基本属性
        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码"), PK]
        public string ItemId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        public string Id { get; set; }

        /// <summary>
        /// 促销模式
        /// </summary>
        [Desc("促销模式")]
        public string PromotionModel { get; set; }

        /// <summary>
        /// 促销方式
        /// </summary>
        [Desc("促销方式")]
        public string PromotionFun { get; set; }

        /// <summary>
        /// 特价/加购金额
        /// </summary>
        [Desc("特价/加购金额")]
        public double PromotionPrice { get; set; }

        /// <summary>
        /// 需购数量,赠送数量
        /// </summary>
        [Desc("需购数量,赠送数量")]
        public double ThresholdQty { get; set; }

        /// <summary>
        /// 单笔限购
        /// </summary>
        [Desc("单笔限购")]
        public double LimitQty { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Desc("数量")]
        public double ItemQuantity { get; set; }

        /// <summary>
        /// 买满金额/倍数
        /// </summary>
        [Desc("买满金额/倍数")]
        public string ShresholdAmt { get; set; }

        /// <summary>
        /// 减现金额/组合数量
        /// </summary>
        [Desc("减现金额/组合数量")]
        public double ProfitAmt { get; set; }

        /// <summary>
        /// 组合特价
        /// </summary>
        [Desc("组合特价")]
        public double SuitePrice { get; set; }
        /// <summary>
        /// 特价商品是否参与金额计算
        /// </summary>
        [Desc("特价商品是否参与金额计算")]
        public string PromotionAmtFlag { get; set; }
        /// <summary>
        /// 特价是否翻倍
        /// </summary>
        [Desc("特价是否翻倍")]
        public string MultiplicateFlag { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        public string ItemName { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        [Desc("单位编码")]
        public string UnitId { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [Desc("单位名称")]
        public string UnitName { get; set; }

        /// <summary>
        /// 赠送方式
        /// </summary>
        [Desc("赠送方式")]
        public string PresentFlag { get; set; }

        /// <summary>
        /// 买赠标识
        /// </summary>
        [Desc("买赠标识")]
        public string Flag { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        [Desc("结束日期")]
        public string EndDate { get; set; }
        /// <summary>
        /// 会员折上折
        /// </summary>
        [Desc("会员折上折")]
        public string VipDiscountFlag { get; set; }


        /// <summary>
        /// 品牌
        /// </summary>
        [Desc("品牌")]
        public string ItemBrandId { get; set; }

        /// <summary>
        /// 类别
        /// </summary>
        [Desc("类别")]
        public string ItemClsId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 特价商品是否允许折扣
        /// </summary>
        [Desc("特价商品是否允许折扣")]
        public string FoldedFlag { get; set; }

        /// <summary>
        /// PromotionItem declares no Table or JoinTables, so it is filled by queries elsewhere. Its
        /// PK is ItemId alone, which means one row per item is the key even though Id holds the
        /// sheet number. ShresholdAmt and EndDate are strings here, while the same-named fields in
        /// other entities are numbers or dates.
        /// </summary>
        [Desc("折扣")]
        public double Discount { get; set; }

        #endregion

    }

}
