/*
 * Adds a retailPrinter setting to the base database's SysSetting when no row has that Id. The
 * value starts as the local printer name held in the method.
 */
using System.Linq;
using MiraRen;

namespace BelleLin
{
    public class Upgrade_V10_2016080801 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            //生成小票打印机名称param
            string sql = @" select count(*) from syssetting where Id='retailPrinter' ";
            int x = int.Parse(SQLiteHelper.ExecuteScalar_Base(sql).ToString()); ;
            if (!string.IsNullOrEmpty(x.ToString()) && x == 0)
            {
                string localPrinter = "";
                // The value is concatenated from localPrinter. The five values follow SysSetting's
                // column order, with an empty ModifiableFlag.
                sql = "insert into Syssetting values('retailPrinter','小票打印机名称','" + localPrinter + "','','小票打印机名称')";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql);
            }
        }
    }
}
