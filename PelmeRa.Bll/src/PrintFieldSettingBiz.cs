/*
 * Loads and deletes print field settings by page class. Loading filters through the main print
 * settings of that page class, while deleting is handed to the DAO.
 */
using System.Collections.Generic;
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    /// <summary>	
    /// PrintFieldSettingBiz	  
    /// 字段打印位置设置业务逻辑类
    /// </summary>
    public class PrintFieldSettingBiz : EntityBiz<PrintFieldSettingBiz, PrintFieldSetting>
    {
        /// <summary>
        /// 根据PageClassName加载数据
        /// </summary>
        /// <param name="pageClassName"></param>
        /// <returns></returns>
        public virtual List<PrintFieldSetting> LoadByPageClassName(string pageClassName)
        {
            EntityParams param = new EntityParams();
            // A field setting belongs to the page when its RptId equals the Id of any
            // PrintMainSetting with that PageClassName. The page class value goes through
            // SqlUtil.GetSQLValue before it is concatenated into the filter.
            param.SqlFilter = "RptId in (select Id from PrintMainSetting where PageClassName=" + SqlUtil.GetSQLValue(pageClassName) + ")";
            return Session.ListByParams<PrintFieldSetting>(param);
        }

        /// <summary>
        /// 根据PageClassName删除数据
        /// </summary>
        /// <param name="pageClassName"></param>
        public virtual void DeleteByPageClassName(string pageClassName)
        {
            Get<PrintFieldSettingDao>().DeleteByPageClassName(pageClassName);
        }
    }
}
