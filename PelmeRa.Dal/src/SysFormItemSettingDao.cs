/*
 * Stores per-page visibility settings for form items in SysFormItemSetting, keyed by page class
 * name, with every value bound as a typed parameter. Settings of a page are read together, added
 * one at a time, and cleared for the whole page at once.
 */
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;
using LanteTec.Dal;

namespace PelmeRa.Dal
{
    public class SysFormItemSettingDao : BaseDao
    {
        public IDataReader ListByParamsD(string pageClassName)
        {
        
            // Returns the Id, Title and IsVisible rows of one page; the reader goes back to the
            // caller unread.
            string strSQL = "select a.Id,a.PageClassName,a.Title,a.IsVisible\r\n"
                    + "                                from SysFormItemSetting a\r\n"
	                + "                             where a.PageClassName =@PageClassName";
            SqlParameter[] paramArray = new SqlParameter[1];
            paramArray[0] = new SqlParameter("@PageClassName", SqlDbType.NVarChar);
            paramArray[0].Value = pageClassName;
            return Context.GetRecordReader(strSQL, paramArray);            
        }

        public void InsertSysFormItemSetting(string pageClassName, string title, bool isVisible)
        {
            SqlParameter[] paramArray = new SqlParameter[3];
            paramArray[0] = new SqlParameter("@PageClassName", SqlDbType.NVarChar);
            paramArray[0].Value = pageClassName;
            paramArray[1] = new SqlParameter("@Title", SqlDbType.NVarChar);
            paramArray[1].Value = title;
            // isVisible is sent as a SQL bit, so the column receives 1 or 0.
            paramArray[2] = new SqlParameter("@IsVisible", SqlDbType.Bit);
            paramArray[2].Value = isVisible;
            Context.Execute("insert into SysFormItemSetting\r\n"
                                        + "(PageClassName,Title,IsVisible)\r\n"
                                        + "values(@PageClassName,@Title,@IsVisible);", paramArray);

        }


        /// <summary>
        /// 删除某页面的所有控件设置。
        /// 不用此方法删除某条控件设置，事实上抹去某页面的控件设置后，在此页面可见的控件列表=
        /// （所有控件-已有设置的控件）+设置为可见的控件。
        /// </summary>
        /// <param name="PageClassName">页面类名</param>
        /// <returns></returns>
        public bool DeleteSysFormItemSettingOfPage(string pageClassName)
        {
            SqlParameter[] paramArray = new SqlParameter[1];
            paramArray[0] = new SqlParameter("@PageClassName", SqlDbType.NVarChar);
            paramArray[0].Value = pageClassName;
            // Returns true when at least one setting was removed, and false for a page that had
            // none.
            int ret = Context.Execute("delete from SysFormItemSetting where PageClassName = @PageClassName; ", paramArray);
            return ret > 0;

        }

    }
}
