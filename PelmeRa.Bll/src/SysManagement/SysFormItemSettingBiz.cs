/*
 * Stores per-page form item settings (title and visibility) keyed by page class name. An update
 * replaces a page's whole set by deleting it and then inserting each given item, and both steps
 * are marked [Transaction].
 */
using System.Collections.Generic;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model.SysManagement;
using PelmeRa.Dal;

namespace PelmeRa.Bll.SysManagement
{
    public class SysFormItemSettingBiz : EntityBiz<SysFormItemSettingBiz, SysFormItemSetting>
    {
        public virtual List<SysFormItemSetting> ListBySqlParams(string pageClassName)
        {
            return Session.ListFromFree<SysFormItemSetting>(Get<SysFormItemSettingDao>().ListByParamsD(pageClassName));
        }

        [Transaction]
        public virtual bool UpdateSysFormItemSetting(List<SysFormItemSetting> columnSettings)
        {
            if (columnSettings.Count > 0)
            {
                // The page to clear comes from the first item alone. Items naming another page are
                // still inserted, but that page's existing rows stay. An empty list deletes
                // nothing and still returns true.
                string pageClassName = columnSettings[0].PageClassName;
                Get<SysFormItemSettingDao>().DeleteSysFormItemSettingOfPage(pageClassName);
                foreach (SysFormItemSetting columnSetting in columnSettings)
                {
                    Get<SysFormItemSettingDao>().InsertSysFormItemSetting(columnSetting.PageClassName, columnSetting.Title, columnSetting.IsVisible);
                }
            }
            return true;
        }

        [Transaction]
        public virtual bool DeleteSysFormItemSettingOfPage(string pageClassName)
        {
            Get<SysFormItemSettingDao>().DeleteSysFormItemSettingOfPage(pageClassName);
            return true;
        }
    }
}
