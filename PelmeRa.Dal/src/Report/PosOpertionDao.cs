/*
 * Reads point-of-sale terminal operation logs for a report screen and sums one terminal's per-item
 * sales for the current day. SearchPosOpertionData builds a query that reduces the log to one
 * latest row per machine, then appends optional prefix and operator filters as parameters.
 * SearchPosOpertionItemData aggregates Retail lines for the current local date. Both convert the
 * reader into a DataTable and return null instead of throwing when the query fails.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Report
{
    public class PosOpertionDao : BaseDao
    {
        /// <summary>
        /// 查询收银机操作日志数据集
        /// </summary>
        /// <returns></returns>
        public DataTable SearchPosOpertionData(string PosId, string MachineName, string OperatorId)
        {
            DataTable dt = null;
            List<SqlParameter> parameters = new List<SqlParameter>();
            // For each log row, LoginTime and LoginOutTime are the latest OperDate of type '0' and
            // of type '1' for the same PosId. A row is kept only if its OperDate is the latest for
            // its PosId, MachineName and MachineIP. The outer filter then keeps the highest FlowId
            // per MachineName among rows with a non-empty BranchId. Rows without matching
            // PosPattern and PosStatus dictionary entries are dropped by the DictType conditions.
            string sql =
              @"  select * from
  (select  PosOpertion.FlowId,PosOpertion.PosId,PosOpertion.MachineName,MachineIP,pp.OptionName as OpertionTypeName,(case  when ps.OptionName='正常模式' then '' else ps.OptionName end) as OpertionPatternName,OpertionContent,OperatorId,
(select Max(operdate) from PosOpertion a where OpertionType='0' and a.PosId=PosOpertion.PosId) as LoginTime,
(select Max(operdate) from PosOpertion a where OpertionType='1' and a.PosId=PosOpertion.PosId) as LoginOutTime,
        BranchId,
		Branch.Name BranchName
from PosOpertion
left join DictTable pp on pp.OptionId=PosOpertion.OpertionType  
left join DictTable ps on ps.OptionId=PosOpertion.OpertionPattern 
left join Branch on PosOpertion.Branchid=Branch.Id
where ps.DictType='PosPattern' and pp.DictType='PosStatus'
and OperDate=(select MAX(OperDate) from PosOpertion a 
where a.PosId=PosOpertion.PosId and a.MachineName=PosOpertion.MachineName and a.MachineIP=PosOpertion.MachineIP))as PosOpertion where  FlowId in(select MAX(FlowId) from PosOpertion where isnull(BranchId,'')<>'' group by MachineName) 
  ";
            if (!string.IsNullOrEmpty(PosId))
            {
                // This is appended after the outer where, so PosOpertion here means the derived
                // table. Matching is by prefix, e.g. "12" finds "123". A whitespace-only value
                // passes the check but trims to an empty prefix, which matches every row.
                sql = sql + " and PosOpertion.PosId  like @PosId + '%'";
                parameters.Add(new SqlParameter("@PosId", PosId.Trim()));
            }
            if (!string.IsNullOrEmpty(MachineName))
            {
                sql = sql + " and PosOpertion.MachineName like @MachineName + '%'";
                parameters.Add(new SqlParameter("@MachineName", MachineName.Trim()));
            }
           //前台操作工卡号多选
            if (!string.IsNullOrEmpty(OperatorId))
            {
                // The whole operator string is passed with ';' as one parameter, and a row
                // qualifies when its OperatorId equals any SplitContent value returned for it.
                sql = sql + @" and PosOpertion.OperatorId in (select SplitContent from Sys_Fn_Split_By_Char(@OperatorId,';'))";
                parameters.Add(new SqlParameter("@OperatorId", OperatorId.Trim()));
            }
            // With no arguments this returns the text unchanged; a literal brace added to the
            // query would make it throw FormatException.
            sql = string.Format(sql);
            try
            {
                dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql, parameters.ToArray()));

                
                
            }
            catch
            {

                // Any failure, including one caused by a filter value, yields null, so callers
                // must check for null.
                return null;
            }
            return dt;
        }

        /// <summary>
        /// 查询交易单据相关数据集
        /// </summary>
        /// <param name="posId"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public DataTable SearchPosOpertionItemData(string PosId,string BranchId)
        {
            DataTable dt = null;
            // The date range is the current local date of this process, from 00:00:00 to 23:59:59,
            // written into the text as literals. Quantities and amounts are summed per ItemId and
            // Name.
            string sql = @" select ItemId,Name,sum(ActualQty) as SaleNum,sum(SubAmt) as SubAmt from
                     (select RetailEntry.ItemId,Item.Name,ActualQty,SubAmt  from Retail left join RetailEntry
                     left join item on   RetailEntry.ItemId=Item.Id
                     on Retail.id=RetailEntry.SheetId where Retail.PosId=@PosId and Retail.BranchId=@BranchId and Retail.OperDate between '"+DateTime.Now.Date.ToString("yyyy-MM-dd 00:00:00") +"' and   '"+DateTime.Now.Date.ToString("yyyy-MM-dd 23:59:59")  +"') as item group by ItemId,Name";
            sql = string.Format(sql);
            try
            {
                // Null ids become empty strings, which then match only Retail rows whose PosId or
                // BranchId is empty.
                dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql, new SqlParameter[] {
                    new SqlParameter("@PosId", PosId ?? string.Empty),
                    new SqlParameter("@BranchId", BranchId ?? string.Empty) }));
                
            }
            catch
            {

                return null;
            }
            return dt;
        }
    }
}
