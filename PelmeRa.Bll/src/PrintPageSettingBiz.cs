using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    /// <summary>
    /// PrintPageSettingBiz	  
    /// 页面基本设置业务逻辑类
    /// </summary>
    public class PrintPageSettingBiz : EntityBiz<PrintPageSettingBiz, PrintPageSetting>
    {
    }
}
