/*
 * Looks up recharge scheme plans and schemes that are approved and not yet past their end date. It
 * also reads and changes plan entry end dates and checks a plan for pending or approved
 * cancellations.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ZalvoRa.Core;
using LanteTec.Dal;

namespace PelmeRa.Dal.Vip
{
    public class RechargeSchemePlanDao : BaseDao
    {
        public DataTable GetRechargeSchemePlans(string strWhere)
        {
            // A plan counts as current while an entry's EndDate plus one day is at or after now,
            // so an entry ending at midnight of a day stays listed until midnight of the next. The
            // join gives one row per matching entry, so a plan with two current entries appears
            // twice.
            string sqlText = @" 
                        SELECT a.id,z.SheetName AS TypeName,b.Name AS OperName,OperDate,
                        a.Memo FROM dbo.RechargeSchemePlan a
                        left join SysSheetTemplate z on z.SheetType = a.Type
                        left join Operator b on b.Id = a.OperId 
                        LEFT JOIN RechargeSchemePlanEntry c ON a.Id=c.SheetId
                        WHERE 1=1 AND A.ApproveFlag=1 AND c.EndDate+1>=GETDATE() ";

            if (!String.IsNullOrEmpty(strWhere))
            {
                // strWhere is appended after the fixed conditions exactly as given, so it has to
                // begin with AND or another continuation.
                sqlText += strWhere;
            }
            return DbUtil.ConvertTable(Context.GetRecordReader(sqlText));
        }

        public DataTable GetRechargeSchemes(string strWhere, string operatorId, string isRechargeSchemePlan)
        {
            // Lists schemes named in a current approved plan that either has BranchFlag '0' or is
            // granted to a branch returned for this operator. The join to VipCls drops schemes
            // whose class id has no VipCls row, and strWhere applies to the outer query.
            string sqlText = @" 
                           SELECT  a.id ,a.Name FROM    dbo.RechargeScheme a,VipCls b
                           WHERE   1 = 1  and a.VipClsId=b.Id  AND a.id IN (
                    SELECT  DISTINCT
                            c.SchemeId
                    FROM    dbo.RechargeSchemePlan a
                            LEFT JOIN RechargeSchemePlanEntry c ON a.Id = c.SheetId
                            LEFT JOIN SheetBranchGrant d ON a.Id = d.SheetId
                    WHERE   1 = 1 AND A.ApproveFlag=1
                            AND c.EndDate + 1 >= GETDATE()
                            AND ( a.BranchFlag = '0'
                                  OR d.BranchId IN ( SELECT branchid FROM dbo.Sys_Fn_Select_OperatorBranch(@OperatorId))
                                ) ) ";
            if (!String.IsNullOrEmpty(strWhere))
            {
                sqlText += strWhere;
            }
            if (!String.IsNullOrEmpty(isRechargeSchemePlan))
            {
                // A non-empty isRechargeSchemePlan replaces the whole query with all schemes,
                // discarding strWhere and the plan filter; @OperatorId is still passed but no
                // longer used.
                sqlText = @" SELECT  id ,Name FROM dbo.RechargeScheme a WHERE 1 = 1 ";
            }
            return DbUtil.ConvertTable(Context.GetRecordReader(sqlText, new SqlParameter[] { new SqlParameter("@OperatorId", operatorId ?? string.Empty) }));
        }

        public DataTable selectEndDate(string Id)
        {
            string sqlText = "select SheetId, SchemeId, Convert(varchar(100),EndDate,23) EndDate from RechargeSchemePlanEntry where SheetId =@SheetId";
            return DbUtil.ConvertTable(Context.GetRecordReader(sqlText, new SqlParameter[] { new SqlParameter("@SheetId", Id ?? string.Empty) }));
        }

        public Object IsExistRechargeSchemeCancel(string Id)
        {
            string sqlText = "SELECT 1 FROM RechargeSchemeCancel WHERE ApproveFlag = '0' and RechargeSchemePlanId=@PlanId";
            // Returns 1 when the plan has a cancellation with ApproveFlag '0', otherwise whatever
            // GetScalar gives for no row; the next method does the same for '1'.
            return Context.GetScalar(sqlText, new SqlParameter[] { new SqlParameter("@PlanId", Id ?? string.Empty) });
        }

        public Object IsExistRechargeSchemeCancelApprove(string Id)
        {
            string sqlText = "SELECT 1 FROM RechargeSchemeCancel WHERE ApproveFlag = '1' and RechargeSchemePlanId=@PlanId";
            return Context.GetScalar(sqlText, new SqlParameter[] { new SqlParameter("@PlanId", Id ?? string.Empty) });
        }

        public void updateEndDate(string sheetId, string schemeId, string endDate)
        {
            string sqlText = " update RechargeSchemePlanEntry set EndDate =@EndDate where SheetId =@SheetId and SchemeId =@SchemeId";
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@EndDate", endDate ?? string.Empty),
                new SqlParameter("@SheetId", sheetId ?? string.Empty),
                new SqlParameter("@SchemeId", schemeId ?? string.Empty)
            };
            Context.Execute(sqlText, parameters);
        }

    }
}
