/*
 * Two helpers for member cash flow: one reads the highest FlowId recorded for a member, and one
 * runs a caller-built SQL batch as given.
 */
using PelmeRa.Model;
using LanteTec.Dal;
using System;
using System.Data;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Linq;

namespace PelmeRa.Dal
{
	public class VipCashFlowDao : BaseDao
	{
        public IDataReader SelectFlowIdByVipId(string VipId)
        {
            // MAX over no matching rows still returns a single row holding NULL, so the reader
            // yields one row even for a member with no flows.
            string sql = @"select max(FlowId) from VipCashFlow where VipId=@VipId";
            return Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@VipId", VipId ?? "") });
        }
        public void InsertAndUpdateVipInfo(string sql)
        {
            try
            {

                // The SQL text is executed without parameters, exactly as the caller built it.
                Context.Execute(sql);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

        }
	}
}
