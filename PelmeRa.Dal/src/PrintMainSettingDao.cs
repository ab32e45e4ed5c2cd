/*
 * Deletes and reads PrintMainSetting rows keyed by PageClassName, with the class name inlined
 * through SqlUtil.GetSQLValue.
 */
using System.Linq;
using ZalvoRa.Core;
using LanteTec.Dal;
using System.Data.SqlClient;
using System.Data;

namespace PelmeRa.Dal
{
    public class PrintMainSettingDao : BaseDao
    {
        /// <summary>
        /// 根据类名删除
        /// </summary>
        /// <param name="pageClassName"></param>
        public void DeleteByPageClassName(string pageClassName)
        {
            this.Context.Execute("delete from PrintMainSetting where PageClassName=" + SqlUtil.GetSQLValue(pageClassName));
        }

        public IDataReader GetPrintMainSettingByPageClassName(string pageClassName)
        {
            // Returns all columns of every row with that class name.
            return Context.GetRecordReader("select * from PrintMainSetting where PageClassName=" + SqlUtil.GetSQLValue(pageClassName));
        }
    }
}
