/*
 * Business layer for cost adjustment entry rows. It lists a sheet's entries by SheetId and
 * replaces the inherited Delete, so the key goes to
 * ReceivingCostAdjustEntryDao.DeleteReceivingCostAdjustEntry.
 */
using System.Collections.Generic;
using LanteTec.Bll;
using PelmeRa.Dal;
using ZalvoRa.Core;
using PelmeRa.Dal.Purchase;


namespace PelmeRa.Bll
{
    /// <summary>进价调整表明细表的业务逻辑类。</summary>
    public class ReceivingCostAdjustEntryBiz : EntityBiz<ReceivingCostAdjustEntryBiz, PelmeRa.Model.ReceivingCostAdjustEntry>
    {
        /// <summary>根据进价调整单获取进价调整表明细表记录</summary>
        public virtual List<PelmeRa.Model.ReceivingCostAdjustEntry> ListBySheetId(string sheetId)
        {
            return Session.ListBy<PelmeRa.Model.ReceivingCostAdjustEntry>("SheetId", sheetId);
        }

        /// <summary>根据SheetId删除进价调整表明细表记录</summary>
        public override void Delete(string KeyAsStr)
        {
            // The key string is forwarded as is, so any call to Delete on this class goes to the
            // DAO instead of the base entity delete.
            Get<ReceivingCostAdjustEntryDao>().DeleteReceivingCostAdjustEntry(KeyAsStr);
        }
    }
}
