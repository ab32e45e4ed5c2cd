/*
 * Adds the EvtatixAdvertEnable setting to SysSetting with value '1' when no row with that Id
 * exists, then runs the base class step. An existing row keeps its value.
 */
using MiraRen;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_3_11_20190715 : UpgradeHelperBase
    {
        /// <summary>
        /// 享钱广告开关
        /// </summary>
        /// <param name="version"></param>
        public override void UpgradePos(string version)
        {
            string sqlStr = string.Empty; ;
            string getCountStr = "select count(1) from syssetting where Id='EvtatixAdvertEnable' ";
            int remarkCount = System.Convert.ToInt32(SQLiteHelper.ExecuteScalar_Base(getCountStr));
            if (remarkCount == 0)
            {
                // The description records the allowed values: '0' does not allow and '1' allows.
                sqlStr = @"insert into SysSetting(Id, name, [Value], ModifiableFlag, [Description] ) 
                                       values ('EvtatixAdvertEnable', '允许播放享钱广告', '1', '', '0:不允许 1:允许')";
                SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
            }
            base.UpgradePos(version);
        }
    }
}
