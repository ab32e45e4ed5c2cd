/*
 * Reads the default invoice print template settings from the base database, namely the row height
 * for detail items and the template content, as a DataTable that may hold zero or several rows.
 */
using System.Data;
using System.Data.SQLite;

namespace MiraRen
{
    public class InvoicePrintTemplateDAO : SQLiteHelper
    {
        public InvoicePrintTemplateDAO()
        {
            SQLiteHelper.CreateConnectionString_Base();
        }

        public DataTable GetPrintCode()
        {
            //获取默认值   
            string strSql = "select DetailItemRowHeight,Context from InvoicePrintTemplate where DefaultValue='1' and BranchGrantFlag='0'";

            return SQLiteHelper.ExecuteDataTable_Base(strSql, null);
        }
    }
}
