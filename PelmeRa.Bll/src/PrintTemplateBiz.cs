/*
 * Business logic for print templates: a transactional save, plus DAO calls for deleting templates,
 * finding the default title, clearing print flags, and reading or saving the print mode.
 * SaveTemplate first inserts or updates the template. If the template is flagged for printing, it
 * clears that flag on other templates for the same target file. Last, it replaces the template's
 * column settings when new ones are supplied.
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
    /// PrintTemplateBiz	  
    /// 单据打印设置业务逻辑类
    /// </summary>
    public class PrintTemplateBiz : EntityBiz<PrintTemplateBiz, PrintTemplate>
    {
        /// <summary>
        /// 保存打印模版
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="action"></param>
        /// <param name="printColSettings"></param>
        [Transaction]
        public virtual void SaveTemplate(PrintTemplate obj, string action, List<PrintColSetting> printColSettings)
        {
            // Only the exact strings saveNew and save write the template; any other action goes
            // straight on to the flag and column steps.
            if (action == "saveNew")
            {
                Proxy.Insert(obj);
            }
            else if (action == "save")
            {
                Proxy.Update(obj);
            }
            if (obj.PrintFlag == "1")
            {
                EntityParams param = new EntityParams();
                // Templates with the same TargetFileName but a different TemplateFileName are
                // reset to PrintFlag 0, so among this target's templates only those with the saved
                // TemplateFileName keep flag 1.
                param.SqlFilter = " a.TemplateFileName<>" + SqlUtil.GetSQLValue(obj.TemplateFileName) + " and a.TargetFileName=" + SqlUtil.GetSQLValue(obj.TargetFileName);
                IList<PrintTemplate> temps = Proxy.ListByParams(param);
                foreach (PrintTemplate temp in temps)
                {
                    temp.PrintFlag = "0";
                    Proxy.Update(temp);
                }
            }
            // A null or empty list leaves the stored column settings as they are. Otherwise every
            // setting for this target file and title is deleted before each supplied row is
            // inserted, so the list replaces them entirely.
            if (printColSettings != null && printColSettings.Count > 0)
            {
                Get<PrintTemplateDao>().DeletePrintColSetting(obj.TargetFileName, obj.TemplateTitle);
                foreach (PrintColSetting pc in printColSettings)
                {
                    Get<PrintTemplateDao>().InsertPrintColSetting(obj.TargetFileName, obj.TemplateTitle, pc.GridName, pc.ColName, pc.IsVisible, pc.Width, pc.Title, pc.DisplayIndex);
                }
            }
        }
        /// <summary>
        /// 删除模版数据
        /// </summary>
        /// <param name="PageClassName"></param>
        /// <param name="TemplateTitle"></param>
        public virtual void DeleteTemplate(string PageClassName, string TemplateTitle)
        {
            Get<PrintTemplateDao>().DeleteTemplate(PageClassName, TemplateTitle);
        }

        /// <summary>
        /// 查询单据默认类型
        /// </summary>
        /// <param name="pageClassName"></param>
        /// <returns></returns>
        public virtual string SelectDefaultTemplateTitle(string pageClassName)
        {
            return Get<PrintTemplateDao>().SelectDefaultTemplateTitle(pageClassName);
        }

        /// <summary>
        /// 清打印标志
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public virtual int ClearPrintFlag(string type)
        {
            return Get<PrintTemplateDao>().ClearPrintFlag(type);
        }

        /// <summary>
        /// 单据打印模式设置
        /// </summary>
        public virtual string GetPrintMode(string sysReportId, string viewId)
        {
            return Get<PrintTemplateDao>().GetPrintMode(sysReportId, viewId);
        }

        public virtual int SavePrintMode(string sysReportId, int viewId, string printMode, bool IsExistPrintMode)
        {
            return Get<PrintTemplateDao>().SavePrintMode(sysReportId, viewId, printMode, IsExistPrintMode);
        }
    }
}
