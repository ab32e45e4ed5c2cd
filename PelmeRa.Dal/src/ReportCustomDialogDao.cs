/*
 * Upserts the dialog entry for a sheet type in one batch. An IF EXISTS test on SheetType chooses
 * between updating ReflectClass and inserting a row with type, name and class.
 */
using System.Text;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;
using PelmeRa.Model;

namespace PelmeRa.Dal
{
	public partial class ReportCustomDialogDao : BaseDao
	{
        /// <summary>
        /// 替换插入单据自定义界面信
        /// </summary>
        /// <param name="sheetType">销售单-XSD 销售订单-XSDD 等</param>
        /// <param name="strRefClass">销售单：BillList.ScanSaleBillEntry,FrmScanSaleBillEntry:销售订单BillList.ScanSaleOrderEntry</param>
        public void UpdateInsertCustomDialog(string sheetType,string sheetName, string strRefClass)
        {
            // Every row with this SheetType is updated. SheetName is not changed on this path.
            string updateSQL = @"UPDATE ReportCustomDialog SET  ReflectClass=@ReflectClass WHERE SheetType=@SheetType";
            string insertSQL = @"INSERT INTO ReportCustomDialog(SheetType,SheetName,ReflectClass)VALUES(@SheetType,@SheetName,@ReflectClass)";

            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendLine("IF(EXISTS(SELECT ReportDialogId FROM ReportCustomDialog WHERE SheetType=@SheetType)) ");
            strSQL.AppendLine("BEGIN");
            strSQL.AppendLine(updateSQL);
            strSQL.AppendLine("END ELSE BEGIN");
            strSQL.AppendLine(insertSQL);
            strSQL.AppendLine("END");

            string strSQLCmd = strSQL.ToString();
            // All three parameters are bound for both branches, even though the UPDATE uses only
            // two. Nulls become empty strings.
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@SheetType", sheetType ?? string.Empty),
                new SqlParameter("@SheetName", sheetName ?? string.Empty),
                new SqlParameter("@ReflectClass", strRefClass ?? string.Empty)
            };
            this.Context.Execute(strSQLCmd, parameters);

        }
	}
}
