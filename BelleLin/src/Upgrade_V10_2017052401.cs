/*
 * Prepares the _Base database for bulletin messages. It creates the BulletinContent table if
 * sqlite_master lacks it, registers a 公告消息 row for BulletinContentEntity in ts_t_transtype_info,
 * and adds a BulletinContentNotReadCount row to SysSetting. Each step acts only when its own count
 * query returns 0.
 */
using MiraRen;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin
{
    class Upgrade_V10_2017052401 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            #region 创建公告消息日志
            string strSQL = "Select count(1) From sqlite_master where tbl_name='BulletinContent'";
            // A count of 0 from sqlite_master means no BulletinContent table exists yet.
            bool onAddBulletinContent = int.Parse(SQLiteHelper.ExecuteScalar_Base(strSQL, null).ToString()) == 0;
            if (onAddBulletinContent)
            {
                #region
                strSQL = @"
                  CREATE TABLE BulletinContent (
                            [FlowId] integer PRIMARY KEY NOT NULL,
                            [Ttitle] VARCHAR(50) NOT NULL, 
                            [Content] VARCHAR(4000),
                            [Oper] VARCHAR(20),
                            [OperDate] VARCHAR(30),
                            [ExpiryDate] VARCHAR(30),
                            [ReadFlag] CHAR(1)
                      );  ";
                SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
                #endregion
            }
            #endregion

            #region 新增逻辑
            strSQL = "select count(1) from ts_t_transtype_info where name='公告消息' and funname='BulletinContentEntity'";
            int i = 0;
            // A count of 0 means this name and funname pair is absent, so the row is added once;
            // reruns skip it.
            i = int.Parse(SQLiteHelper.ExecuteScalar_Base(strSQL, null).ToString());
            if (!string.IsNullOrEmpty(i.ToString()) && i == 0)
            {
                strSQL = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('公告消息','BulletinContentEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
            }
            #endregion
            #region 新增未读公告数量系统参数
            strSQL = "select count(1) from SysSetting where id='BulletinContentNotReadCount'";
            int count = 0;
            count = int.Parse(SQLiteHelper.ExecuteScalar_Base(strSQL, null).ToString());
            if (!string.IsNullOrEmpty(count.ToString()) && count == 0)
            {
                // This statement is only built here and runs after the region. With no column
                // list, the five values fill SysSetting's columns in table order.
                strSQL = @"insert into SysSetting values ('BulletinContentNotReadCount','未读公告','0','1','未读公告数量')";
            }
            #endregion
            // Runs whatever strSQL holds: the SysSetting insert when the setting was missing,
            // otherwise the SysSetting count query again.
            SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
        }
    }
}
