/*
 * Creates the PosCookScopeEntry table in the local SQLite database if sqlite_master has no entry
 * for it, then calls the base UpgradePos.
 */
using System.Windows.Forms;
using MiraRen;
namespace BelleLin.Base
{
    /// <summary>  
    /// 功    能：升级库
    /// </summary>              
    public class Upgrade_V10_1_4_20190415 : UpgradeHelperBase
    {
        /// <summary>
        ///  功    能： POS升级
        /// </summary>
        /// <param name="version">版本</param>
        public override void UpgradePos(string version)
        {
            #region POS
            string cmdText = "Select count(1) From sqlite_master where tbl_name='PosCookScopeEntry'";
            // isHave is true when the count is 0, which means the table is not there yet and must
            // be created.
            bool isHave = int.Parse(SQLiteHelper.ExecuteScalar_Base(cmdText).ToString()) == 0;
            if (isHave == true)
            {
                // FlowId is INTEGER PRIMARY KEY AUTOINCREMENT, so SQLite assigns it and inserts
                // may omit it.
                cmdText = @"
                  CREATE TABLE PosCookScopeEntry (
                            [FlowId] integer PRIMARY KEY AUTOINCREMENT NOT NULL, 
                            [ScopeId] [varchar](20) NOT NULL,
	                        [ItemId] [char](20) NOT NULL
                      );  ";
                SQLiteHelper.ExecuteNonQuery_Base(cmdText);
            }
            #endregion
            base.UpgradePos(version);

        }
    }
}
