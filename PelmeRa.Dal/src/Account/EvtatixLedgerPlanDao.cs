/*
 * Looks up and validates ledger plans: column lookups by Id, a name uniqueness check, the pay-way
 * list, and an overlap check against other plans. Ids and names go in as SqlParameter values, with
 * null sent as an empty string.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.Account;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace PelmeRa.Dal.Account
{
    public class EvtatixLedgerPlanDao : BaseDao
    {
        /// <summary>
        /// Each of the three getters reads one column of the plan with this Id and returns it as a
        /// string through BaseUtil.VarToStr.
        /// </summary>
        public string GetEffectFlag(string Id)
        {
            string sql = "select EffectFlag from EvtatixLedgerPlan  where Id=@Id";
            return BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@Id", Id ?? string.Empty) }));
        }

        public string GetBeginDate(string Id)
        {
            string sql = "select BeginDate from EvtatixLedgerPlan  where Id=@Id";
            return BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@Id", Id ?? string.Empty) }));
        }

        public string GetEndDate(string Id)
        {
            string sql = "select EndDate from EvtatixLedgerPlan  where Id=@Id";
            return BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@Id", Id ?? string.Empty) }));
        }

        /// <summary>
        /// Returns true when a plan with a different Id already uses this name, so keeping a plan's
        /// own current name is not a conflict.
        /// </summary>
        public bool IsExisNameNew(string Id, string sheetName)
        {
            string sql = "select Name from EvtatixLedgerPlan  where Id <>@Id and Name = @Name";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Id", Id ?? string.Empty),
                new SqlParameter("@Name", sheetName ?? string.Empty)
            };
            if (!string.IsNullOrEmpty(BaseUtil.VarToStr(Context.GetScalar(sql, parameters))))
            {
                return true;
            }
            return false;
        }

        public System.Data.IDataReader GetEvtatixLedgerPayWayList()
        {
            string sql = "select PayWayCode,PayWayName from EvtatixLedgerPayWay";
            return Context.GetRecordReader(sql);
        }

        public string RepeatValidate(EvtatixLedgerPlan entity)
        {
            // Turns ReceiveBranchIds into the inside of a quoted IN list, with embedded quotes
            // doubled first. For example, "01;02;" becomes "01,02,", then "01,02" after Trim, then
            // 01','02, so the query reads in ('01','02').
            var sResBranchIds = entity.ReceiveBranchIds.Replace(';', ',').Trim(',').Replace("'", "''").Replace(",", "','");
            var sPayWayCodes = string.Join("','", entity.Details.Select(x => (x.PayWayCode ?? string.Empty).Replace("'", "''")).Distinct());
            // A stored plan conflicts when its EffectFlag is not 2, it is not this plan, it shares
            // the paying branch, a receiving branch and a pay way, and its dates overlap: the new
            // begin falls inside it, the new end falls inside it, or the new range covers it. The
            // method returns one matching Id.
            string sql = string.Format(@"	select top 1 x.Id from EvtatixLedgerPlan x
                 inner join EvtatixLedgerPlanEntry xe on x.Id = xe.SheetId
                 inner join EvtatixLedgerReceiveBranch xr on x.Id = xr.SheetId
                 where x.EffectFlag <> '2' and x.PaymentBranchId = @PaymentBranchId
                 and xr.BranchId in ('{0}')
                 and xe.PayWayCode in ('{1}')
                 and x.id <> @Id
                 and((@BeginDate >= x.BeginDate and @BeginDate <= x.EndDate) or
               (@EndDate >= x.BeginDate and @EndDate <= x.EndDate) or
               (@BeginDate <= x.BeginDate and @EndDate >= x.EndDate)
               )", sResBranchIds, sPayWayCodes);
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@PaymentBranchId", Convert.ToString(entity.PaymentBranchId)),
                new SqlParameter("@Id", Convert.ToString(entity.Id)),
                new SqlParameter("@BeginDate", Convert.ToString(entity.BeginDate)),
                new SqlParameter("@EndDate", Convert.ToString(entity.EndDate))
            };
            return BaseUtil.VarToStr(Context.GetScalar(sql, parameters));

        }
    }
}
