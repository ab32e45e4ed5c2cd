/*
 * Lists the entries of one receiving note by matching the SheetId property of ReceivingNoteEntry.
 * The sheet id is passed on without conversion.
 */
using System.Collections.Generic;
using PelmeRa.Model;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// ReceivingNoteEntry 业务逻辑
    /// </summary>
    public partial class ReceivingNoteEntryBiz : EntityBiz<ReceivingNoteEntryBiz, ReceivingNoteEntry>
    {
        /// <summary>
        /// 单据的全部明细
        /// </summary>
        public virtual List<ReceivingNoteEntry> ListBySheetId(string sheetId)
        {
            return Session.ListBy<ReceivingNoteEntry>("SheetId", sheetId);
        }
    }
}
