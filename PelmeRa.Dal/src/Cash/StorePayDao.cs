/*
 * Counts the StorePayEntry rows that reference a deposit item, and deletes a deposit item by id.
 * The delete makes no reference check of its own, so IsUse is the only count a caller has to test
 * before calling it.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;


namespace PelmeRa.Dal.Cash
{
    /// <summary>
    /// 营业款项支出Dao
    /// </summary>
    public class StorePayDao : BaseDao
    {
        #region 营业款项--判断缴款项目是否被引用

        /// <summary>
        /// 营业款项--判断缴款项目是否被引用
        /// </summary>
        public int IsUse(string id)
        {
            string sql = "select count(1) from StorePayEntry where DepositItemId =" + SqlUtil.GetSQLValue(id);
            return BaseUtil.VarToInt(Context.GetScalar(sql));
        }

        #endregion

        #region 营业款项--删除缴款项目

        public void DeleteDepositItem(string id)
        {
            string sql = "delete DepositItem where Id =" + SqlUtil.GetSQLValue(id);
            Context.Execute(sql);
        }
        #endregion
    }
}
