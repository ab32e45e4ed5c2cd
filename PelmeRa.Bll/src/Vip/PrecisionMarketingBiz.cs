/*
 * Backs the precision-marketing sheet with a duplicate-name check, saving of the sheet's child
 * rows, and approval. When saving an edit, the sheet's existing child rows are first deleted
 * through PrecisionMarketingDao, then each non-empty list is re-added under entity.Id. Approval
 * stamps the sheet and runs ApprovePrecisionMarketing.
 */
using System.Collections.Generic;
using LanteTec.Bll;
using PelmeRa.Dal;
using PelmeRa.Model;
using PelmeRa.Model.Vip;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Vip
{
    /// <summary>
    /// 会员精准营销 业务逻辑
    /// </summary>
    public partial class PrecisionMarketingBiz : EntityBiz<PrecisionMarketingBiz, PrecisionMarketing>
    {
        /// <summary>是否有别的营销单(单号不同)用了这个名称</summary>
        public virtual bool IsExistName(string id, string name)
        {
            object key = Session.SearchKeyBy<PrecisionMarketing>("Name", BaseUtil.VarToStr(name));
            // A sheet being edited keeps its own name: the found key equals id, so the result is
            // false. Any other sheet's key gives true. The key comparison here is case-sensitive,
            // unlike the one in VipClsBiz.
            return key != null && BaseUtil.VarToStr(key) != BaseUtil.VarToStr(id);
        }

        /// <summary>
        /// 保存营销单的条件、设置、礼品、会员类别与门店授权(修改时先删旧的)；抬头由调用方另存
        /// </summary>
        [Transaction]
        public virtual void SavePrecisionMarketingEntity(bool isNew, PrecisionMarketing entity, List<BaseVipGroupEntry> entryList,
            List<BaseVipGroupSetting> settingList, List<PrecisionMarketingGift> giftList, List<SheetVipClsGrant> vipClsList, List<SheetBranchGrant> branchList)
        {
            PrecisionMarketingDao dao = Get<PrecisionMarketingDao>();
            if (!isNew)
            {
                dao.Delete(entity.Id);
            }
            if (entryList != null && entryList.Count > 0)
            {
                dao.AddPrecisionMarketingEntryList(entity.Id, entryList);
            }
            if (settingList != null && settingList.Count > 0)
            {
                dao.AddPrecisionMarketingSetting(entity.Id, settingList);
            }
            if (giftList != null && giftList.Count > 0)
            {
                Get<PrecisionMarketingGiftDao>().BatchInsertObj(entity.Id, giftList);
            }
            // Unlike the lists above, vipClsList and branchList are iterated without a null check,
            // so callers must pass them, even when empty.
            foreach (SheetVipClsGrant g in vipClsList)
            {
                Session.Insert(g);
            }
            foreach (SheetBranchGrant g in branchList)
            {
                Session.Insert(g);
            }
        }

        /// <summary>审核：写审核人与审核阶段，再由过程生成营销(发券、短信)</summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo)
        {
            Session.Approve<PrecisionMarketing>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApprovePrecisionMarketing proc = new ApprovePrecisionMarketing();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}
