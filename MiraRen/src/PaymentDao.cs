using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using JalnoVo;
using Quanerel.Core;

namespace MiraRen
{
    /// <summary>
    /// 付款方式 (Payment table of the base database). PosFlag='1' marks a payment the POS offers.
    /// </summary>
    public class PaymentDao : SQLiteHelper
    {
        public PaymentDao()
        {
            CreateConnectionString_Base();
        }

        public Payment Select(string id)
        {
            string sql = "select * from Payment where Id=@Id";
            using (IDataReader dr = ExecuteReader_Base(sql, new SQLiteParameter("@Id", id)))
            {
                return dr.Read() ? ReadPayment(dr) : null;
            }
        }

        /// <summary>
        /// 加载支持的POS付款方式, in OrderNum order
        /// </summary>
        public List<Payment> LoadPosPayMent()
        {
            List<Payment> list = new List<Payment>();
            string sql = "select * from Payment where PosFlag='1' order by OrderNum";
            using (IDataReader dr = ExecuteReader_Base(sql))
            {
                while (dr.Read())
                {
                    list.Add(ReadPayment(dr));
                }
            }
            return list;
        }

        /// <summary>
        /// POS payments with their currency (CurrId): foreign currencies go with payment 'G' only,
        /// every other payment is RMB, as the hand-in query of HandInMoneyDao joins them.
        /// </summary>
        public DataTable loadPayMent()
        {
            string sql = @"select a.Id, a.Name, IfNULL(b.Id,'RMB') as CurrId
                             from Payment a
                        left join Currency b on a.Id='G' and b.Id!='RMB'
                            where a.PosFlag='1'
                         order by a.OrderNum";
            return ExecuteDataTable_Base(sql);
        }

        /// <summary>
        /// The given ids become the POS payments (PosFlag='1'), every other payment is turned off.
        /// </summary>
        public bool SavePayment(List<string> payIdList)
        {
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            for (int i = 0; i < payIdList.Count; i++)
            {
                paras.Add(new SQLiteParameter("@Id" + i, payIdList[i]));
            }
            string inList = paras.Count == 0 ? "''" : string.Join(",", paras.Select(p => p.ParameterName));
            string sql = "update Payment set PosFlag = case when Id in (" + inList + ") then '1' else '0' end";
            ExecuteNonQuery_Base(sql, paras.ToArray());
            return true;
        }

        /// <summary>
        /// True when the payment is one the POS offers.
        /// </summary>
        public bool checkPayment(Payment entity)
        {
            string sql = "select count(1) from Payment where Id=@Id and PosFlag='1'";
            return Convert.ToInt32(ExecuteScalar_Base(sql, new SQLiteParameter[] { new SQLiteParameter("@Id", entity.Id) })) > 0;
        }

        private static Payment ReadPayment(IDataReader dr)
        {
            Payment info = new Payment();
            info.Id = GetString(dr["Id"]);
            info.Name = GetString(dr["Name"]);
            info.PosFlag = GetString(dr["PosFlag"]);
            info.OrderNum = BaseUtil.VarToInt(dr["OrderNum"]);
            info.CashBoxFlag = GetString(dr["CashBoxFlag"]);
            info.RepeatFlag = GetString(dr["RepeatFlag"]);
            info.RepeatItemFlag = GetString(dr["RepeatItemFlag"]);
            info.RoundFlag = GetString(dr["RoundFlag"]);
            info.VipIntegralFlag = GetString(dr["VipIntegralFlag"]);
            return info;
        }
    }
}
