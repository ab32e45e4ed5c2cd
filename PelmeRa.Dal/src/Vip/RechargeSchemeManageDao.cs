/*
 * Maintains recharge schemes assigned per branch in RechargeSchemeManage. It removes or stops a
 * scheme at one branch or at all of them, extends end dates by flow id, and lists the schemes in
 * force today at a branch. The stop and extend methods return true when at least one row was
 * updated.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Model;
using LanteTec.Model;

namespace PelmeRa.Dal.Vip
{
    public class RechargeSchemeManageDao : BaseDao
    {
        /// <summary>
        /// Deletes only the row that pairs this scheme with this branch.
        /// </summary>
        public void DeleteRechargeSchemeManageItem(string SchemeId, string BranchId)
        {
            Context.Execute("delete RechargeSchemeManage where SchemeId=" 
                + SqlUtil.GetSQLValue(SchemeId) + " and BranchId=" + SqlUtil.GetSQLValue(BranchId));
        }

        public void UpdateEffectFlag(string schemeId, string branchId, string isAllStop)
        {
            string sqlText = "";
            // isAllStop "0" stops the scheme at every branch; any other value stops it only at
            // branchId. Rows are marked EffectFlag '0', not deleted.
            if (isAllStop == "0")
            {
                sqlText = " update RechargeSchemeManage set EffectFlag='0'  where RechargeSchemeManage.SchemeId =" + SqlUtil.GetSQLValue(schemeId);
            }
            else
            {
                sqlText = " update RechargeSchemeManage set EffectFlag='0'  where RechargeSchemeManage.SchemeId =" + SqlUtil.GetSQLValue(schemeId) + " and  RechargeSchemeManage.BranchId=" + SqlUtil.GetSQLValue(branchId);
            }
            Context.Execute(sqlText);
        }

        /// <summary>
        /// Sets a new end date on the VipConsumeItem row with this FlowId; returns false when no
        /// row matched.
        /// </summary>
        public bool DeferVipConsumeItem(string keyAsStr, DateTime endDate)
        {
            string sqlText = "update VipConsumeItem set EndDate=" + SqlUtil.GetSQLValue(endDate) + " where FlowId=" + SqlUtil.GetSQLValue(keyAsStr);
            if (Context.Execute(sqlText) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets a new end date on the scheme row with this FlowId; returns false when no row
        /// matched.
        /// </summary>
        public bool DeferRechargeSchemeManage(string keyAsStr, DateTime endDate)
        {
            string sqlText = "update RechargeSchemeManage set EndDate=" + SqlUtil.GetSQLValue(endDate) + " where FlowId=" + SqlUtil.GetSQLValue(keyAsStr);
            if (Context.Execute(sqlText) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops the single scheme row with this FlowId instead of a whole scheme.
        /// </summary>
        public bool StopScheme(string keyAsStr)
        {
            string sqlText = "update RechargeSchemeManage set EffectFlag='0'  where FlowId=" + SqlUtil.GetSQLValue(keyAsStr);
            if (Context.Execute(sqlText) > 0)
            {
                return true;
            }
            return false;
        }

        public DataTable GetList(string vipClsId, string branchId)
        {
            // Keeps only effective schemes whose date range covers today's date. BranchId is
            // right-trimmed before it is compared, and the group by folds repeated rows with the
            // same scheme, name, class and amount into one.
            string sqlText = " select rtrim(a.SchemeId) as Id,rtrim(a.SchemeName) as Name,b.Name as VipCls,a.RechargeAmt from RechargeSchemeManage a,vipcls  b where a.BeginDate <= convert(date, getdate()) and a.EndDate >= convert(date, getdate()) and b.Id=a.vipclsid  and a.EffectFlag='1' and rtrim(BranchId)=@BranchId";

            // An empty vipClsId skips the filter; otherwise its value is compared with
            // b.VipClsCardFlag, not with a class id. The parameter is sent either way.
            if (vipClsId != "")
            {
                sqlText = sqlText + " and b.VipClsCardFlag=@VipClsCardFlag";
            }
            sqlText = sqlText + " group by a.SchemeId,a.SchemeName,b.Name,a.RechargeAmt";
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@BranchId", (object)branchId ?? DBNull.Value),
                new SqlParameter("@VipClsCardFlag", (object)vipClsId ?? DBNull.Value)
            };
            return DbUtil.ConvertTableFromReader(Context.GetRecordReader(sqlText, parameters));
        }

        /// <summary>
        /// Returns every branch row of the scheme with its dates and memo; a null id is sent as ''.
        /// </summary>
        public IDataReader GetRechargeSchemeEntryList(string Id)
        {
            string sqlText = @" select BranchId,
                                     SchemeId,
                                     BeginDate,
                                     EndDate,
                                     Memo
                                from RechargeSchemeManage
                               where SchemeId = @SchemeId";
            return Context.GetRecordReader(sqlText, new SqlParameter[] { new SqlParameter("@SchemeId", Id ?? string.Empty) });
        }
    }
}
