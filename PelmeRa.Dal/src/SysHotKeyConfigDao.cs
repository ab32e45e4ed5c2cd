/*
 * Checks whether a hotkey name is taken by counting SysHotKeyConfig rows that use it under any
 * function other than the given one. A function that keeps its own key therefore counts zero, and
 * any positive count means another function already uses that key.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Linq;
using System.Data.SqlClient;

namespace PelmeRa.Dal
{
    public class SysHotKeyConfigDao : BaseDao
    {
        /// <summary>
        /// 判断快捷键的值是否已使用
        /// </summary>
        /// <param name="FuncId"></param>
        /// <param name="KeyName"></param>
        /// <returns></returns>
        public int IsExitsKeyName(string FuncId, string KeyName)
        {
            string strSQL = string.Format(" select COUNT(*) from SysHotKeyConfig where KeyName=@KeyName and FuncId<>@FuncId");
            return BaseUtil.VarToInt(Context.GetScalar(strSQL, new SqlParameter[] { new SqlParameter("@KeyName", KeyName ?? ""), new SqlParameter("@FuncId", FuncId ?? "") }));
        }
    }
}
