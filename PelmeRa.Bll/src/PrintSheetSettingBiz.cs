/*
 * Print sheet settings business class whose one addition is a font size read from the DAO.
 */
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    /// <summary>
    /// PrintSheetSettingBiz	  
    /// 打印模版业务逻辑类
    /// </summary>
    public class PrintSheetSettingBiz : EntityBiz<PrintSheetSettingBiz, PrintSheetSetting>
    { 
        public virtual int GetFontSize()
        {
            return Get<PrintSheetSettingDao>().GetFontSize();
        }
    }
}
