/*
 * Lists print column settings for a page class and template title. The DAO supplies the query, and
 * the session maps its result into PrintColSetting entities.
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
    /// PrintColumnSettingBiz	  
    /// 字段打印设置 业务逻辑类
    /// </summary>
    public class PrintColumnSettingBiz : EntityBiz<PrintColumnSettingBiz, PrintColSetting>
    {
        public virtual List<PrintColSetting> ListBySqlParams(string pageClassName, string templateTitle)
        {
            return Session.ListFromFree<PrintColSetting>(Get<PrintColumnSettingDao>().ListByParamsD(pageClassName, templateTitle));
        }

    }
}
