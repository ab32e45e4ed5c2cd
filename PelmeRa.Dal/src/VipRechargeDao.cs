/*
 * Finds a recharge Id by time instead of by key: it takes the VipRecharge row whose OperDate
 * equals that of the VipCashFlow row with the given FlowId.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
namespace PelmeRa.Dal
{
	public class VipRechargeDao:BaseDao
	{

        /// <summary>
        /// 获取充值单ID由流水FlowId
        /// </summary>
        /// <param name="FlowId"></param>
        /// <returns></returns>
        public string GetVipRechargeIdFlowId(string FlowId)
        {
            // The subquery must return at most one row, because SQL Server rejects '=' against
            // several values. When several recharges share that OperDate, GetScalar returns the
            // first one.
            string sql = "select ID from VipRecharge where OperDate = (select OperDate from  VipCashFlow where FlowId=@FlowId)";
            SqlParameter[] parameters = new SqlParameter[] {
					new SqlParameter("@FlowId",SqlDbType.NVarChar)
            };
            // A null FlowId is sent as an empty string.
            parameters[0].Value = FlowId ?? string.Empty;
            return BaseUtil.VarToStr(Context.GetScalar(sql, parameters));
        }
    }
}
