/*
 * Gives Returning sheets the same voucher helpers as PurchaseOrderDao: read a sheet's VoucherId,
 * list the sheets that reference a voucher, and reset a PurchasePaln row's ChangeStatus. It also
 * reads approval flags for a comma-separated list of returning ids.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.Purchase;
using PelmeRa.Dal;

namespace PelmeRa.Dal.Purchase
{
    public class ReturningDao : BaseDao
    {
        public string GetVoucherId(string key)
        {
            string sql = "select VoucherId from Returning where id=@Id";
            // A null key is matched as an empty string.
            return BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter("@Id", key ?? "")));
        }

        public void UpdatePlan(string key)
        {
            // Like PurchaseOrderDao.UpdatePlan, this writes PurchasePaln, so key is a plan Id.
            string sql = "update PurchasePaln set ChangeStatus ='0'  where id=@Id";
            Context.Execute(sql, new SqlParameter("@Id", key ?? ""));
        }

        public DataTable GetTbVoucherId(string voucherId)
        {
            string sql = "select id from  Returning where VoucherId=@VoucherId";
            IDataReader reader = Context.GetRecordReader(sql, new SqlParameter("@VoucherId", voucherId ?? ""));
            // Returns a one-column table of the Returning ids that reference the voucher.
            return DbUtil.ConvertTable(reader);
        }

        /// <summary>
        /// 是否已经生成财务单据
        /// </summary>
        /// <param name="returnIds"></param>
        public IDataReader GetRetuingInfo(string returnIds)
        {
            IDataReader dr = null;
            try
            {
                string sql = @"SELECT  a.Id ,a.ApproveFlag
                                FROM Returning a
                                WHERE a.Id IN({0})";

                // For example, "'R1','R2'" becomes @Id0=R1 and @Id1=R2 with the clause
                // IN(@Id0,@Id1). A null list becomes a single empty id.
                string[] ids = (returnIds ?? "").Split(',').Select(s => s.Trim().Trim('\'')).ToArray();
                SqlParameter[] parameters = ids.Select((s, i) => new SqlParameter("@Id" + i, s)).ToArray();
                sql = string.Format(sql, string.Join(",", parameters.Select(p => p.ParameterName).ToArray()));
                dr = Context.GetRecordReader(sql, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }
    }

}
