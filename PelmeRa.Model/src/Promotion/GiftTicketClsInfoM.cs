using System;
using LanteTec.Model;


namespace PelmeRa.Model.Promotion
{
    /// <summary>
    /// 礼券类别
    /// </summary>
    [Table("GiftTicketCls"), JoinTables(@" left join Branch b on b.Id = a.OperBranchId 
                   left join Item c on a.PresentItem = c.Id 
                    LEFT JOIN dbo.ItemBarcodeUnit ibu ON a.PresentItem = ibu.ItemId AND a.PresentBarcode = ibu.Barcode
                   left join Dict:GiftTicketType d on d.Id = a.GiftTicketType
                   "), Desc("礼券类别")]
    public class GiftTicketClsInfoM : Entity
    {
        #region 基础属性
        /// <summary>
        /// 类别编码
        /// </summary>
        [Desc("类别编码"),PK]
        public string Id { get; set; }
        /// <summary>
        /// 类别名称
        /// </summary>
        [Desc("类别名称")]
        public string Name { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称"),Derive("ISNULL(ibu.BarcodeName,c.Name)")]
        public string ItemName { get; set; }

        /// <summary>
        /// 礼券类型
        /// </summary>
        [Desc("礼券类型")]
        public string GiftTicketType { get; set; }

        /// <summary>
        /// 礼券类型
        /// </summary>
        [Desc("礼券类型"), Derive("d.Name")]
        public string GiftTicketTypeName { get; set; }
        /// <summary>
        /// 礼券面值
        /// </summary>
        [Desc("礼券面值")]
        public double ParValue { get; set; }
        /// <summary>
        /// 赠送商品
        /// </summary>
        [Desc("赠送商品")]
        public string PresentItem { get; set; }
        /// <summary>
        /// 赠送商品条码
        /// </summary>
        [Desc("赠送商品条码")]
        public string PresentBarcode { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        [Desc("是否启用"),CharBool]
        public bool IsEnable { get; set; }
        /// <summary>
        /// 使用机构标识
        /// </summary>
        [Desc("使用机构标识")]
        public string BranchFlag { get; set; }
        /// <summary>
        /// 使用机构
        /// </summary>
        [Desc("使用机构")]
        public string BranchIds { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称"),Calc]
        public string BranchNames { get; set; }
        /// <summary>
        /// 满多少钱
        /// </summary>
        [Desc("满多少钱")]
        public double ShresholdAmt { get; set; }

        /// <summary>
        /// 最多使用张数
        /// </summary>
        [Desc("最多使用张数")]
        public int MostUseSheets { get; set; }

        /// <summary>
        /// 限商品标识
        /// </summary>
        [Desc("限商品标识")]
        public string ItemLimitFlag { get; set; }
        /// <summary>
        /// 选择的商品
        /// </summary>
        [Desc("选择的商品")]
        public string ItemIds { get; set; }
        /// <summary>
        /// 限品牌标识
        /// </summary>
        [Desc("限品牌标识")]
        public string ItemBrandLimitFlag { get; set; }
        /// <summary>
        /// 选择的品牌
        /// </summary>
        [Desc("选择的品牌")]
        public string ItemBrandIds { get; set; }
        /// <summary>
        /// 限类别标识
        /// </summary>
        [Desc("限类别标识")]
        public string ItemClsLimitFlag { get; set; }
        /// <summary>
        /// 选择的类别
        /// </summary>
        [Desc("选择的类别")]
        public string ItemClsIds { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        [Desc("操作人")]
        public string OperId { get; set; }
        /// <summary>
        /// 操作日期
        /// </summary>
        [Desc("操作日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 操作机构
        /// </summary>
        [Desc("操作机构")]
        public string OperBranchId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        #endregion

        /// <summary>
        /// 是否与其他优惠同享
        /// </summary>
        [Desc("是否与其他优惠同享"), CharBool]
        public bool IsDiscountWithOther
        {
            // CharBool maps this flag to a character column, just like IsEnable, so the column
            // type must stay compatible.
            get;
            // The StatusName expression in GiftTicketActivityM adds one day to ActivityEndDate
            // before comparing it with GETDATE(). This keeps a campaign ending on a given date
            // unexpired for all of that date. For example, an end of day 10 at midnight stays
            // unexpired until day 11 at midnight. An ActivityStatus outside '0' and '1' shows as
            // not started.
            set;
        }
    }
}
