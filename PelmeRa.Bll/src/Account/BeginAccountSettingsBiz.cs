/*
 * Business logic for opening balances (期初账款): a tree listing through BeginAccountSettingsDao, plus
 * checks keyed on the triple of unit Id, branch and account flag. IsExistId checks a new record.
 * IsExistOtherId checks an edited one and ignores the record's own flow id.
 */
using System.Data;
using PelmeRa.Dal.Account;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 期初账款 业务逻辑
    /// </summary>
    public partial class BeginAccountSettingsBiz : EntityBiz<BeginAccountSettingsBiz, BeginAccountSettings>
    {
        /// <summary>
        /// 期初账款树：根为账款来源(root0 供应商、root1 客户、root2 会员)，下级为往来单位(Id&amp;来源)
        /// </summary>
        public virtual DataTable ListForTree(string where)
        {
            // The DAO result goes through DbUtil.ConvertTable before it is returned. The where
            // text is handed to the DAO unchanged.
            return DbUtil.ConvertTable(Get<BeginAccountSettingsDao>().ListForTree(where));
        }

        /// <summary>
        /// 该往来单位在该机构是否已有这种来源的期初账款
        /// </summary>
        public virtual bool IsExistId(string id, string branchId, string accountFlag)
        {
            return Session.SearchKeyBy<BeginAccountSettings>("Id;BranchId;AccountFlag", id, branchId, accountFlag) != null;
        }

        /// <summary>
        /// 除流水号为 flowId 的这条外，是否还有同往来单位、机构、来源的期初账款
        /// </summary>
        public virtual bool IsExistOtherId(string flowId, string id, string branchId, string accountFlag)
        {
            object key = Session.SearchKeyBy<BeginAccountSettings>("Id;BranchId;AccountFlag", id, branchId, accountFlag);
            // SearchKeyBy returns the key of the match. If that key equals flowId, the only match
            // is the record being edited: flowId 7 with a match keyed 7 gives false, and a match
            // keyed 9 gives true.
            return key != null && BaseUtil.VarToStr(key) != BaseUtil.VarToStr(flowId);
        }

        /// <summary>
        /// 期初账款是否已产生收(付)款(已收付金额不为 0)
        /// </summary>
        public virtual bool IsExistReference(string id, string accountFlag, string branchId)
        {
            // The argument order here is accountFlag before branchId, the same order IsPaid
            // receives.
            return Get<BeginAccountSettingsDao>().IsPaid(id, accountFlag, branchId);
        }
    }
}
