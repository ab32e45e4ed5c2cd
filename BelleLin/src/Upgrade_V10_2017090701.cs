/*
 * Creates the EvtatixItem table in the base database only when sqlite_master lists no table of
 * that name.
 */
using System;
using System.Data.SQLite;
using MiraRen;
namespace BelleLin
{
    /// <summary>
    /// Adds the EvtatixItem table to the base database if it is not already there.
    /// </summary>
    public class Upgrade_V10_2017090701 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            #region 新建方便购修改记录表
            string chkSql = "Select count(1) From sqlite_master where tbl_name='EvtatixItem' and type ='table'";
            // The count(1) returned by ExecuteScalar is turned into text and parsed, and any count
            // above zero means the table exists and is left untouched.
            bool isExists = int.Parse(SQLiteHelper.ExecuteScalar_Base(chkSql, null).ToString()) > 0;
            if (!isExists)
            {
                // MAIN names SQLite's primary schema.
                SQLiteHelper.ExecuteNonQuery_Base(@" Create  TABLE MAIN.[EvtatixItem](
                             [Id] varchar(20)        not null
                            ,[Func] varchar(1)        
                            ); ", null);
            }
            #endregion            
        }
    }
}
