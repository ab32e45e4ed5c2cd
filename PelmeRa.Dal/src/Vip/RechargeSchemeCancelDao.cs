/*
 * Support queries for cancelling recharge schemes. They read a cancel sheet's plan id and scheme
 * ids, list a plan's entries, test whether a plan holds a scheme and whether that entry is still
 * unapproved, and mark a plan entry approved. Every pair-taking method receives the scheme id
 * first and the plan id second, and binds them to SchemeId and SheetId.
 */
#region Using

using System.Data;
using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion
namespace PelmeRa.Dal.Vip
{
    /// <summary>
    /// RechargeSchemeCancelDao 的摘要说明。
    /// </summary>
    public class RechargeSchemeCancelDao : BaseDao
    {
        #region 扩展

        public DataTable GetRechargeSchemePlanCode(string RechargeSchemeCancelId)
        {
            // The left join keeps the cancel sheet even when it has no entries, giving one row
            // with a null RechargeSchemeId. Otherwise there is one row per entry, each repeating
            // the plan id.
            string sql = @"SELECT a.RechargeSchemePlanId,b.RechargeSchemeId 
                            FROM dbo.RechargeSchemeCancel a 
                            LEFT JOIN dbo.RechargeSchemeCancelEntry b 
                            ON a.Id = b.SheetId WHERE a.Id=@RechargeSchemeCancelId";
            SqlParameter[] parms = { new SqlParameter("@RechargeSchemeCancelId", RechargeSchemeCancelId ?? string.Empty) };
            return DbUtil.ConvertTable(Context.GetRecordReader(sql, parms));
        }
        public DataTable GetPlanEntryCode(string RechargeSchemePlanId)
        {
            string sql = @"SELECT a.SheetId,a.SchemeId FROM dbo.RechargeSchemePlanEntry a WHERE a.SheetId=@SheetId";
            SqlParameter[] parms = { new SqlParameter("@SheetId", RechargeSchemePlanId ?? string.Empty) };
            return DbUtil.ConvertTable(Context.GetRecordReader(sql, parms));
        }

        public object GetRechargeSchemePlanEntry(string RechargeSchemeId, string RechargeSchemePlanId)
        {
            // Selects the constant 1 when the plan holds the scheme as an entry and no row
            // otherwise, so callers test for presence rather than reading a count.
            string sql = @"SELECT 1 FROM RechargeSchemePlanEntry WHERE SheetId=@SheetId and SchemeId=@SchemeId";
            SqlParameter[] parms = { new SqlParameter("@SheetId", RechargeSchemePlanId ?? string.Empty),
                                     new SqlParameter("@SchemeId", RechargeSchemeId ?? string.Empty) };
            return Context.GetScalar(sql, parms);
        }

        public void UpdatePlanEntryApprove(string RechargeSchemeId, string RechargeSchemePlanId)
        {
            // Sets ApproveFlag to '1' on the entry, which pairs with IsPlanEntryApprove, since
            // that method looks only for ApproveFlag '0'.
            string sql = @"UPDATE RechargeSchemePlanEntry SET ApproveFlag = '1' "
                            + " WHERE SheetId=@SheetId"
                            + " and SchemeId=@SchemeId";
            SqlParameter[] parms = { new SqlParameter("@SheetId", RechargeSchemePlanId ?? string.Empty),
                                     new SqlParameter("@SchemeId", RechargeSchemeId ?? string.Empty) };
            // The UPDATE is sent through GetScalar, and its result is not used.
            Context.GetScalar(sql, parms);
        }

        public object IsPlanEntryApprove(string RechargeSchemeId, string RechargeSchemePlanId)
        {
            // Matches the entry only while its ApproveFlag is '0', so after UpdatePlanEntryApprove
            // the same pair yields no row.
            string sql = @"SELECT 1 FROM RechargeSchemePlanEntry WHERE ApproveFlag = '0' and SheetId=@SheetId and SchemeId=@SchemeId";
            SqlParameter[] parms = { new SqlParameter("@SheetId", RechargeSchemePlanId ?? string.Empty),
                                     new SqlParameter("@SchemeId", RechargeSchemeId ?? string.Empty) };
            return Context.GetScalar(sql, parms);
        }
        #endregion
    }
}
