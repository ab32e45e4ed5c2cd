/*
 * Saves and queries the ticket lines of gift-ticket activities through
 * GiftTicketActivityEntryMDao.
 */
using System.Data;
using LanteTec.Bll;
using PelmeRa.Dal.Promotion;
using PelmeRa.Model.Promotion;

namespace PelmeRa.Bll.Promotion
{
    /// <summary>
    /// 发券活动明细 业务逻辑
    /// </summary>
    public partial class GiftTicketActivityEntryMBiz : EntityBiz<GiftTicketActivityEntryMBiz, GiftTicketActivityEntryM>
    {
        /// <summary>执行调用方拼好的活动保存语句</summary>
        public virtual void UpdateGiftTicketActivityEntry(string sql)
        {
            // Runs a statement built entirely by the caller.
            Get<GiftTicketActivityEntryMDao>().UpdateGiftTicketActivityEntry(sql);
        }

        /// <summary>保存活动的券明细(GiftTicketId、GiftBeginDate、GiftEndDate、GiftTicketClsId)</summary>
        [Transaction]
        public virtual void SaveGiftTicketActivityEntry(DataTable dt, string sheetId)
        {
            // The table's rows are written for sheetId inside one transaction, so a failure leaves
            // no partial save.
            Get<GiftTicketActivityEntryMDao>().SaveGiftTicketActivityEntry(dt, sheetId);
        }

        /// <summary>券号是否已在某个活动中</summary>
        public virtual bool SelectGiftTicketId(string giftTicketId)
        {
            // Returns whether the Dao finds the ticket number.
            return Get<GiftTicketActivityEntryMDao>().SelectGiftTicketId(giftTicketId);
        }
    }
}
