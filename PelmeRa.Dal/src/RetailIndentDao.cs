/*
 * Handles customer orders of two kinds: delivery notes in DeliveryNote and pickup orders in
 * RetailIndent. GetReturnMoney gathers orders of both kinds tied to one voucher. UpdateIndentState
 * moves a pickup order to a new state and copies each entry's ActualQty into lastFinishQty.
 */
#region Using
using System.Data.SqlClient;
using System.Data;
using LanteTec.Dal;
using ZalvoRa.Core;
#endregion
namespace PelmeRa.Dal
{
    public class RetailIndentDao : BaseDao
    {
        /// <summary>
        /// 获取需预退款单据
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="branchs"></param>
        /// <returns></returns>
        public IDataReader GetReturnMoney(string SheetId, string branchs)
        {
            // The union returns orders with a positive amount for the voucher at the listed
            // branches, each with its own status text, since the two tables use different status
            // codes; duplicate rows are merged by union. branchs fills the IN list as written, so
            // it must already be a list of quoted branch ids.
            string strSQL = string.Format(@"select a.VoucherId, 
                    a.Id,
                    CAST(a.OrderAmt as numeric(12, 2)) as OrderAmt,
                    Status,
                    case when Status='0' then '未送货'
                    when Status='1' then '送货中'
                    when Status='2' then '取消送货'
                    when Status='3' then '已送货'
                    else '退订' end as StatusName,
                    convert(char(16), a.OperDate, 120) as OperDate
                    from DeliveryNote a
                    where a.OrderAmt>0 and a.VoucherId=@SheetId  
                    and a.BranchId in ({1})
                    union 
                    select b.VoucherId,
                        b.Id,
                        CAST(b.OrderAmt as numeric(12, 2)) as OrderAmt,
                        State as Status,
                        case when State='0' then '未提货'
                        when State='1' then '已提货'
                        else '退订' end as StatusName,
                        convert(char(16), b.OperDate, 120) as OperDate
                        from RetailIndent b
                        where b.OrderAmt>0 and b.VoucherId=@SheetId
                        and b.BranchId in ({1})", SheetId, branchs);
            return Context.GetRecordReader(strSQL, new SqlParameter[] { new SqlParameter("@SheetId", SheetId ?? "") });
        }
        /// <summary>
        /// 更新订单状态
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="State"></param>
        public void UpdateIndentState(string Id, string State)
        {
            // PickUpDate is set to the server's current time on every state change, whatever the
            // new state is.
            string strSQL = @" update RetailIndent set State =@State,PickUpDate=getdate() where Id=@Id  ";
            string finishNumQuery = @"select  * from RetailIndentEntry where SheetId=@Id";
            DataTable data = DbUtil.ConvertTable(Context.GetRecordReader(finishNumQuery, new SqlParameter[] { new SqlParameter("@Id", Id ?? "") }));
            // One entry update is appended for each entry row found, and each appended statement
            // sets lastFinishQty for all entries of the sheet; with no entries only the header
            // update runs.
            if (data.Rows.Count > 0)
            {
                for (int i = 0; i<data.Rows.Count; i++)
                {
                    strSQL = strSQL + "  update RetailIndentEntry set lastFinishQty=ActualQty where SheetId=@Id ";
                }
            }
            // Header and entry updates are sent as one batch sharing @State and @Id.
            Context.Execute(strSQL, new SqlParameter[] { new SqlParameter("@State", State ?? ""), new SqlParameter("@Id", Id ?? "") });
        }
    }
}
