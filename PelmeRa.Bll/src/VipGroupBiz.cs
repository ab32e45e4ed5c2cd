/*
 * Manages VIP groups by passing work to VipGroupDao and to the Vip_Pr_VipByVipGroup stored
 * procedure. The write operations carry the Transaction attribute. Entry and setting lists are
 * saved one after the other under the same sheet id.
 */
namespace PelmeRa.Bll
{
    using LanteTec.Bll;
    using LanteTec.Dal;
    using ZalvoRa.Core;
    using PelmeRa.Dal;
    using PelmeRa.Model;
    using System.Collections.Generic;

    public class VipGroupBiz : EntityBiz<VipGroupBiz, PelmeRa.Model.VipGroup>
    {
        /// <summary>
        /// Saves the entries first and then the settings, both keyed by SheetId, within one
        /// Transaction-marked call.
        /// </summary>
        [Transaction]
        public virtual void SaveVipGroupEntity(string SheetId, List<BaseVipGroupEntry> entryList, List<BaseVipGroupSetting> settingList)
        {
            VipGroupDao dao = base.Get<VipGroupDao>();
            dao.SaveVipGroupEntryList(SheetId, entryList);
            dao.SaveVipGroupSettingList(SheetId, settingList);
        }

        [Transaction]
        public virtual void VipGroupCalculate(string SheetId)
        {
            // A null or empty SheetId skips the procedure, so nothing is recalculated.
            if (!string.IsNullOrEmpty(SheetId))
            {
                Vip_Pr_VipByVipGroup sp = new Vip_Pr_VipByVipGroup {
                    VipGrpId = SheetId
                };
                Session.ExecProc(sp);
            }
        }

        [Transaction]
        public virtual void DeleteVipGroup(string VipGroupId)
        {
            // Null or empty ids are ignored, and for a real id only DeleteVipGroupEntry is called.
            if (!string.IsNullOrEmpty(VipGroupId))
            {
                base.Get<VipGroupDao>().DeleteVipGroupEntry(VipGroupId);
            }
        }

        public virtual string GetVipGroupNo()
        {
            return base.Get<VipGroupDao>().GetVipGroupNo();
        }

        public virtual bool IsUsed(string id)
        {
            return base.Get<VipGroupDao>().IsUsed(id);
        }

        public virtual bool IsSendGift(string id)
        {
            return base.Get<VipGroupDao>().IsSendGift(id);
        }

        [Transaction]
        public virtual void AssignSalesMan(string VipGroupId, string SaleManId, string OperId)
        {
            base.Get<VipGroupDao>().AssignSalesMan(VipGroupId, SaleManId, OperId);
        }
    }
}
