/*
 * Serves the effective gift-exchange records: stopping one record by flow id, listing the gifts in
 * effect at a branch, and reading how many of a gift a member has already exchanged. Every call
 * delegates to GiftExChangePlanManageDaocs, and reader results are converted to DataTables.
 */
using System.Data;
using PelmeRa.Dal.Vip;
using PelmeRa.Model.Vip;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Vip
{
    /// <summary>
    /// 生效中的赠品兑换计划 业务逻辑
    /// </summary>
    public partial class GiftExChangePlanManageBiz : EntityBiz<GiftExChangePlanManageBiz, GiftExChangePlanManage>
    {
        /// <summary>
        /// 停用一条生效记录；计划已无生效记录时计划也停用
        /// </summary>
        public virtual bool StopGiftExChangePlanManage(string flowId)
        {
            return Get<GiftExChangePlanManageDaocs>().StopGiftExChangePlanManage(flowId);
        }

        /// <summary>
        /// 门店当前生效的兑换礼品(itemIds 为 "('a','b')" 形式，空串为全部)
        /// </summary>
        public virtual DataTable GetGiftExChangePlanManageItem(string branchId, string itemIds, string vipClsId, string planFlag)
        {
            // itemIds goes to the DAO exactly as given, so callers must build the quoted,
            // parenthesized list themselves.
            return DbUtil.ConvertTable(Get<GiftExChangePlanManageDaocs>().GetGiftExChangePlanManageItem(branchId, itemIds, vipClsId, planFlag));
        }

        /// <summary>
        /// 会员在计划期内已兑换该礼品的数量
        /// </summary>
        public virtual DataTable GetVipOnGiftNumberHasExchange(string branchId, string vipId, string itemId, string barcode)
        {
            return DbUtil.ConvertTable(Get<GiftExChangePlanManageDaocs>().GetVipOnGiftNumberHasExchange(branchId, vipId, itemId, barcode));
        }
    }
}
