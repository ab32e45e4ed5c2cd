/*
 * Maps each OperGrant permission value to a fixed Chinese display label through one static lookup,
 * with no shared state and no instance needed. Each handled member has its own case that sets the
 * label and breaks. Any value without a case keeps the empty string, so the method never returns
 * null.
 */
namespace VelleVel
{
    /// <summary>
    /// Holds only the static lookup below and no fields.
    /// </summary>
    public class CNEnum
    {
        /// <summary>
        /// 获取权限枚举在对应语言下的解释
        /// </summary>
        /// <param name="operGrant">权限类型枚举</param>
        /// <returns></returns>
        public static string GetEnumCNName(OperGrant operGrant)
        {
            // Starting from the empty string means an unmatched value yields "" and not null, so
            // callers can test for a missing label by checking its length.
            string strResult = string.Empty;
            // Cases match by numeric value, not by position in the enum. For example, HandInMoney
            // is declared right after HoldSheet (8) but is set to 62, and it still reaches its own
            // case below. Every case label must have a distinct value, so if two members ever
            // share a number this switch stops compiling.
            switch (operGrant)
            {
                // Labels are kept only in this switch, so editing the enum's summary comments does
                // not change the text shown. A newly added OperGrant member needs its own case
                // here to get a label.
                case OperGrant.AllCancel:
                    strResult = "整单取消"; break;
                case OperGrant.AllDiscount:
                    strResult = "整单折扣"; break;
                case OperGrant.ChangeNum:
                    strResult = "修改数量"; break;
                case OperGrant.ChangePrc:
                    strResult = "修改价格"; break;
                case OperGrant.DelItem:
                    strResult = "删除商品"; break;
                case OperGrant.ExChangeItem:
                    strResult = "换货"; break;
                case OperGrant.GetGoods:
                    strResult = "提货"; break;
                case OperGrant.HoldSheet:
                    strResult = "挂单"; break;
                case OperGrant.RePrint:
                    strResult = "重打印"; break;
                case OperGrant.RetailQuery:
                    strResult = "交易查询"; break;
                case OperGrant.ReturnOrder:
                    strResult = "退订金"; break;
                case OperGrant.SaleReturn:
                    strResult = "退货"; break;
                case OperGrant.Present:
                    strResult = "赠送"; break;
                case OperGrant.SingleDiscount:
                    strResult = "单品折扣"; break;
                case OperGrant.StockQuery:
                    strResult = "库存查询"; break;
                case OperGrant.VipQuery:
                    strResult = "会员查询"; break;
                case OperGrant.CanLostVip:
                    strResult = "挂失"; break;
                case OperGrant.CashAggregate:
                    strResult = "收银统计"; break;
                case OperGrant.CashConsume:
                    strResult = "现金消费"; break;
                case OperGrant.ChangeCard:
                    strResult = "换卡"; break;
                case OperGrant.ChangeIntegral:
                    strResult = "积分兑换"; break;
                case OperGrant.QueryConsumeDetail:
                    strResult = "会员消费明细"; break;
                case OperGrant.Recharge:
                    strResult = "充值"; break;
                case OperGrant.ReturnCard:
                    strResult = "退卡"; break;
                case OperGrant.SignCard:
                    strResult = "开卡"; break;
                case OperGrant.DeLostVip:
                    strResult = "解挂"; break;
                case OperGrant.ReturnSmallChange:
                    strResult = "退零钱"; break;
                case OperGrant.OpenMoneyBox:
                    strResult = "开钱箱"; break;
                case OperGrant.CashierDaysum:
                    strResult = "班结"; break;
                case OperGrant.AntiCharge:
                    strResult = "反充"; break;
                case OperGrant.AllGive:
                    strResult = "整单让价"; break;
                case OperGrant.PrintLastInfo:
                    strResult = "打印末笔"; break;
                case OperGrant.ReturnUseCountBySheetNo:
                    strResult = "计次商品退货"; break;
                case OperGrant.MergeCard:
                    strResult = "合卡"; break;
                case OperGrant.ScanDeleteItem:
                    strResult = "扫码删除"; break;
                case OperGrant.CouponPackage:
                    strResult = "券包销售"; break;
                case OperGrant.DiscountGiftUse:
                    strResult = "折扣券核销"; break;
                case OperGrant.HandInMoney:
                    strResult = "交款"; break;
                // Practice (27) and AISetting (75) have no case and end up here. So does any
                // integer cast to OperGrant that matches no member, such as (OperGrant)100. All of
                // them return the empty string.
                default: break;
            }
            return strResult;
        }
    }
}
