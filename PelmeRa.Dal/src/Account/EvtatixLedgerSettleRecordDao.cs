/*
 * Reads and updates the records that hold apply and confirm results for ledger settlement sheets.
 * UpdateStatus copies a settlement's status and message onto the record that matches its sheet and
 * flow id. GetSettleRecordBySheetIds returns the newest record of each requested sheet. Both pass
 * their values as SqlParameter objects rather than as text inside the SQL.
 */
using LanteTec.Dal;
using PelmeRa.Model.Account;
using System;
using System.Data.SqlClient;

namespace PelmeRa.Dal.Account
{
    public class EvtatixLedgerSettleRecordDao : BaseDao
    {
        /// <summary>
        /// Only rows whose SheetId is the settlement Id and whose confirm_apply_id is its
        /// EvtatixFlowId are changed. If none match, the update affects no rows and the method does
        /// not report it.
        /// </summary>
        public void UpdateStatus(EvtatixLedgerSettle settle)
        {
            string sql = @"update EvtatixLedgerSettleRecord set confirm_status = @Status , confirm_message = @Message  where sheetId=@SheetId and confirm_apply_id = @ApplyId";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Status", Convert.ToString(settle.LedgerStatus)),
                new SqlParameter("@Message", Convert.ToString(settle.LedgerStatusDescription)),
                new SqlParameter("@SheetId", Convert.ToString(settle.Id)),
                new SqlParameter("@ApplyId", Convert.ToString(settle.EvtatixFlowId))
            };
            Context.Execute(sql, parameters);
        }

        public System.Data.IDataReader GetSettleRecordBySheetIds(string sheetIds)
        {
            // The input is the inside of a quoted list, split on the three-character separator
            // ','. For example, S1','S2 gives S1 and S2, and a null or empty input gives one empty
            // id.
            string[] ids = (sheetIds ?? string.Empty).Split(new string[] { "','" }, StringSplitOptions.None);
            SqlParameter[] parameters = new SqlParameter[ids.Length];
            string[] names = new string[ids.Length];
            // Each id gets its own parameter, named @SheetId0, @SheetId1 and so on. The names,
            // joined with commas, form the IN list, so any number of ids can be passed without
            // quoting them.
            for (int i = 0; i < ids.Length; i++)
            {
                names[i] = "@SheetId" + i;
                parameters[i] = new SqlParameter(names[i], ids[i]);
            }
            // row_number numbers each sheet's records from the newest OperDate down, and keeping
            // rowId 1 returns exactly one record for each sheet that has any. Sheets with no
            // records return no row, and when two records share an OperDate, which one is kept is
            // not fixed.
            string sql = string.Format(@"select  [FlowId]
                          ,[SheetId]
                          ,[apply_partner_id]
                          ,[apply_amount]
                          ,[apply_out_trade_no]
                          ,[apply_out_biz_trade_no]
                          ,[apply_shop_id]
                          ,[apply_option_user_id]
                          ,[apply_option_user_name]
                          ,[apply_status]
                          ,[apply_message]
                          ,[apply_respons_apply_id]
                          ,[apply_respons_out_trade_no]
                          ,[apply_respons_out_biz_trade_no]
                          ,[apply_respons_amount]
                          ,[apply_respons_json]
                          ,[confirm_partner_id]
                          ,[confirm_apply_id]
                          ,[confirm_out_trade_no]
                          ,[confirm_out_biz_trade_no]
                          ,[confirm_status]
                          ,[confirm_message]
                          ,[confirm_respons_apply_id]
                          ,[confirm_respons_out_trade_no]
                          ,[confirm_respons_out_biz_trade_no]
                          ,[confirm_respons_amount]
                          ,[confirm_respons_json]
                          ,[OperDate]
                          ,[OperId]
                          ,[OperBranchId]
                          ,[Memo]
                            from(
                            select row_number() over(partition by[SheetId] order by[OperDate] desc) rowId, [FlowId]
                          ,[SheetId]
                          ,[apply_partner_id]
                          ,[apply_amount]
                          ,[apply_out_trade_no]
                          ,[apply_out_biz_trade_no]
                          ,[apply_shop_id]
                          ,[apply_option_user_id]
                          ,[apply_option_user_name]
                          ,[apply_status]
                          ,[apply_message]
                          ,[apply_respons_apply_id]
                          ,[apply_respons_out_trade_no]
                          ,[apply_respons_out_biz_trade_no]
                          ,[apply_respons_amount]
                          ,[apply_respons_json]
                          ,[confirm_partner_id]
                          ,[confirm_apply_id]
                          ,[confirm_out_trade_no]
                          ,[confirm_out_biz_trade_no]
                          ,[confirm_status]
                          ,[confirm_message]
                          ,[confirm_respons_apply_id]
                          ,[confirm_respons_out_trade_no]
                          ,[confirm_respons_out_biz_trade_no]
                          ,[confirm_respons_amount]
                          ,[confirm_respons_json]
                          ,[OperDate]
                          ,[OperId]
                          ,[OperBranchId]
                          ,[Memo]
                             from EvtatixLedgerSettleRecord where SheetId in ({0})
                            ) t where t.rowId = 1", string.Join(",", names));
            // The reader goes back to the caller with the columns listed above, without rowId.
            return Context.GetRecordReader(sql, parameters);
        }
    }
}
