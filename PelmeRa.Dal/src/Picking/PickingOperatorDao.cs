/*
 * Tells whether an operator belongs to any picking group by counting PickingOperator rows for that
 * id; a null id is sent as an empty string.
 */
using System;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Picking
{
    public class PickingOperatorDao : BaseDao
    {
     


        /// <summary>
        /// 查询拣货小组人员是否存在拣货明细里
        /// </summary>
        /// <param name="operId"></param>
        /// <returns></returns>
        public bool IfExistsByOper(string operId)
        {
            string sqlstr = @"select count(0) from PickingOperator a 
                            where a.OperatoeId=@OperId";
            SqlParameter[] prams = { new SqlParameter("@OperId", operId ?? "") };
            return Convert.ToInt32(Context.GetScalar(sqlstr, prams)) > 0;
        }
    }
}
