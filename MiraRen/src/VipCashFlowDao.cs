/*
 * Reads deposit cash flows from the sale database. IsCanUnDeposit checks a member's most recent
 * deposit against a recharge scheme, and GetVipCashFlow lists deposits joined with member records.
 * Both read only Type '0' rows, which is the type VipRechargeDAO writes when it saves a deposit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;

namespace MiraRen
{
    public class VipCashFlowDao : SQLiteHelper
    {
        public VipCashFlowDao()
        {
            SQLiteHelper.CreateConnectionString_Sale();
        }

        public bool IsCanUnDeposit(string vipId, string rechargeSchemeId, ref string vipRechargeVoucherId)
        {
            // Only the newest Type '0' row for the member is examined. For example, if that row
            // has scheme S1 and AcqtualAmt 100, passing S1 returns true and hands back its trimmed
            // VipRechargeId. Passing S2, or having a negative amount, returns false with an empty
            // id.
            string strSql = "select RechargeschemeId,AcqtualAmt,VipRechargeId from vipcashflow where Type='0'   and VipId=@VipId  order by operdate desc limit 1 ";

            List<SQLiteParameter> paraList = new List<SQLiteParameter>();
            paraList.Add(new SQLiteParameter("@VipId", vipId));

            DataTable dt = new DataTable();
            dt = SQLiteHelper.ExecuteDataTable_Sale(strSql, paraList.ToArray());
            // The ref argument is set on every path, so callers never keep a stale voucher id.
            if (dt == null || dt.Rows.Count == 0)
            {
                vipRechargeVoucherId = "";
                return false;
            }
            if (dt.Rows[0][0].ToString() == rechargeSchemeId && BaseUtil.VarToFloat(dt.Rows[0][1].ToString()) >= 0)
            {
                vipRechargeVoucherId = BaseUtil.VarToStr(dt.Rows[0]["VipRechargeId"], "").Trim();
                return true;
            }
            vipRechargeVoucherId = ""; 
            return false;
        }

        public DataTable GetVipCashFlow(string BeginDate, string EndDate, string vipId)
        {

            // The join drops cash flows whose VipId has no row in wxbase.Vip. vipId and BeginDate
            // are trimmed before the emptiness checks, so they must not be null. EndDate is read
            // only when BeginDate is given, and BETWEEN includes both ends of the range.
            string strsql = @"select rtrim(a.VipId) as VipId,
                             datetime(a.OperDate) as OperDate,
                             rtrim(a.OperId) as OperId,
							 a.AcqtualAmt,
							 a.PayAmt,
							 a.BalanceAmt,
							 rtrim(a.Memo) as Memo
					       from VipCashFlow a,wxbase.Vip b
                             where a.Type='0'  and a.VipId = b.Id ";
            List<SQLiteParameter> paraList = new List<SQLiteParameter>();
            if (!string.IsNullOrEmpty(vipId.Trim()))
            {
                strsql = strsql + " and  ltrim(rtrim(a.vipId)) = @VipId ";
                paraList.Add(new SQLiteParameter("@VipId", vipId.Trim()));
            }

            if (!string.IsNullOrEmpty(BeginDate.Trim()))
            {
                strsql = strsql + " and a.OperDate between @BeginDate and @EndDate";
                paraList.Add(new SQLiteParameter("@BeginDate", BeginDate.Trim()));
                paraList.Add(new SQLiteParameter("@EndDate", EndDate.Trim()));
            }

            strsql += " and a.OperDate >= b.SendDate "; //卡片充值记录滤掉维护期间充值赠送记录

            DataSet ds = new DataSet();
            ds = SQLiteHelper.ExecuteDataSet_Sale(strsql, paraList.ToArray());

            return ds.Tables[0];

        }
    }
}
