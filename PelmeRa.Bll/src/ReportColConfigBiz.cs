/*
 * Handles report column settings. It inserts a list of configurations one at a time, and reads one
 * report's column configuration from ReportColConfigDao as a DataTable.
 */
using System;
using System.Collections.Generic;
using LanteTec.Bll;
using PelmeRa.Dal;

using ZalvoRa.Core;
using System.Data;

namespace PelmeRa.Bll
{
    /// <summary>报表字段配置表的业务逻辑类。</summary>
    public class ReportColConfigBiz : EntityBiz<ReportColConfigBiz, PelmeRa.Model.ReportColConfig>
    {
        public virtual void InsertList(List<PelmeRa.Model.ReportColConfig> entityList)
        {
            try
            {
                // Inserts in list order. The first failing Insert ends the loop and its exception
                // is rethrown, so later entities are not inserted. A null list fails at the
                // foreach.
                foreach (PelmeRa.Model.ReportColConfig vo in entityList)
                {
                    Insert(vo);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public virtual DataTable GetReportColConfig(int rptId)
        {
            return DbUtil.ConvertTableFromReader(Get<ReportColConfigDao>().GetReportColConfig(rptId));      
        }
    }

}
