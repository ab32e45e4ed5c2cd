/*
 * Lower-cases every column name of a DataTable in place and returns that same table.
 */
namespace ZalvoRa.Core
{
    using System.Data;

    /// <summary>
    /// DataTable 工具类
    /// </summary>
    public class DataTableUtil
    {
        protected DataTableUtil()
        {
        }

        /// <summary>
        /// 列名全部改为小写(表本身被修改并返回)；null 原样返回
        /// </summary>
        public static DataTable ColumnNameConvertToLower(DataTable dt)
        {
            if (dt == null)
            {
                return null;
            }
            foreach (DataColumn dc in dt.Columns)
            {
                // ToLower without arguments uses the current culture's casing rules.
                dc.ColumnName = dc.ColumnName.ToLower();
            }
            return dt;
        }
    }
}
