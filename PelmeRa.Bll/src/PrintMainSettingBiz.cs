/*
 * Saves a print template's main record by replacing everything stored for its page class within
 * one transaction.
 */
using System;
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    /// <summary>
    /// PrintMainSettingBiz	  
    /// 打印模版主表信息
    /// </summary>
    public class PrintMainSettingBiz : EntityBiz<PrintMainSettingBiz, PrintMainSetting>
    {
        /// <summary>
        /// 事务保存模版
        /// </summary>
        /// <param name="mainSetting"></param>
        [Transaction]
        public virtual void Save(PrintMainSetting mainSetting)
        {
            // The null check comes first because PageClassName is read next. Field settings are
            // deleted before the main settings and the new record is inserted last, so the page
            // class ends up with only this record.
            if (mainSetting == null) throw new ArgumentNullException("mainSetting");
            //删除字段设置
            Get<PrintFieldSettingDao>().DeleteByPageClassName(mainSetting.PageClassName);
            //删除原先的项
            Get<PrintMainSettingDao>().DeleteByPageClassName(mainSetting.PageClassName);
            //保存新的项
            this.Insert(mainSetting);
        }
    }
}
