/*
 * Business operations for ledger settlement records. Status updates and lookups by sheet id go to
 * EvtatixLedgerSettleRecordDao.
 */
using PelmeRa.Model;
using PelmeRa.Dal;
using PelmeRa.Dal.Account;
using PelmeRa.Model.Account;
using LanteTec.Model;
using LanteTec.Bll;
using LanteTec.Dal;
using System.Collections.Generic;
namespace PelmeRa.Bll.Account
{
    public class EvtatixLedgerSettleRecordBiz : EntityBiz<EvtatixLedgerSettleRecordBiz, EvtatixLedgerSettleRecord>
    {
        /// <summary>
        /// The whole settlement sheet is handed to the DAO, which decides which records to update.
        /// </summary>
        public virtual void UpdateStatus(EvtatixLedgerSettle settle)
        {
            this.Get<EvtatixLedgerSettleRecordDao>().UpdateStatus(settle);
        }

        /// <summary>
        /// 查询结算记录
        /// </summary>
        /// <param name="sheetIds">方案Id</param>
        ///  <returns></returns>
        public virtual List<EvtatixLedgerSettleRecord> GetSettleRecordBySheetIds(string sheetIds)
        {
            // The DAO builds the query from the id string, and ListFromFree maps its rows to
            // record objects.
            return this.Session.ListFromFree<EvtatixLedgerSettleRecord>(
                        this.Get<EvtatixLedgerSettleRecordDao>().GetSettleRecordBySheetIds(sheetIds));
        }
    }
}
