/*
 * Adds a Print_Cut setting to the base database with value '1' when no SysSetting row has that Id,
 * so repeat runs leave an existing row untouched.
 */
using System.Linq;
using MiraRen;

namespace BelleLin
{
    /// <summary>
    /// 添加自动切纸配置
    /// </summary>
    public class Upgrade_V10_2016081101 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            //生成自动切纸param
            string sql = @" select count(*) from syssetting where Id='Print_Cut' ";
            int x = int.Parse(SQLiteHelper.ExecuteScalar_Base(sql).ToString()); ;
            if (!string.IsNullOrEmpty(x.ToString()) && x == 0)
            {
                // Positional insert: Id, name, value '1', an empty ModifiableFlag and the
                // description, in SysSetting's column order.
                sql = "insert into Syssetting values('Print_Cut','自动切纸','1','','自动切纸')";
                SQLiteHelper.ExecuteNonQuery_Base(sql);
            }
        }
    }
}
