/*
 * Lists the entries of one returning sheet by matching the SheetId property of ReturningEntry. The
 * sheet id is passed on without conversion.
 */
using System.Collections.Generic;
using PelmeRa.Model;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// ReturningEntry 业务逻辑
    /// </summary>
    public partial class ReturningEntryBiz : EntityBiz<ReturningEntryBiz, ReturningEntry>
    {
        /// <summary>
        /// 单据的全部明细
        /// </summary>
        public virtual List<ReturningEntry> ListBySheetId(string sheetId)
        {
            return Session.ListBy<ReturningEntry>("SheetId", sheetId);
        }
    }
}
