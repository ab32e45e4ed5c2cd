/*
 * Creates the POSTemplatePic table in the _Base database when sqlite_master lacks it. It then
 * registers a 小票模板图片 row for POSTemplatePicEntity in ts_t_transtype_info if none exists. The two
 * steps are checked separately, so an existing table does not skip the registration.
 */
using MiraRen;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin
{
    class Upgrade_V10_2017080501 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            #region 创建小票模板_图像
            string strSQL = "Select count(1) From sqlite_master where tbl_name='POSTemplatePic'";
            bool onAddPOSTemplatePic = int.Parse(SQLiteHelper.ExecuteScalar_Base(strSQL, null).ToString()) == 0;
            if (onAddPOSTemplatePic)
            {
                // FileData holds the image as a BLOB, while PicWidth and PicHeight are stored as
                // text of up to five characters.
                strSQL = @"
            CREATE TABLE if not exists [POSTemplatePic](
                  [Id] INTEGER primary key autoincrement
                  ,[TemplateId] numeric(16, 0) NOT NULL
                  ,[OperId] char(8)  NULL
                  ,[Position] varchar(16) NULL
                  ,[FileData] BLOB NULL
                  ,[PicWidth] varchar(5) NULL
                  ,[PicHeight] varchar(5) NULL); ";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
            }
            #region 小票模板图片
            strSQL = "select count(1) from ts_t_transtype_info where name='小票模板图片' and funname='POSTemplatePicEntity'";
            int i = 0;
            i = int.Parse(SQLiteHelper.ExecuteScalar_Base(strSQL, null).ToString());
            // Only a count of 0 inserts, with maxFlowId '-1' and zeroed status and count.
            if (!string.IsNullOrEmpty(i.ToString()) && i == 0)
            {
                strSQL = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('小票模板图片','POSTemplatePicEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(strSQL, null);
            }
            #endregion
            #endregion
        }
    }
}
