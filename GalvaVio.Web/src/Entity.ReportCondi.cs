/*
 * Declares four parameter types, each a StoredProc subclass that its Proc attribute binds to one
 * stored procedure name: report init, condition init, relation tables and custom init.
 */
using System;
using System.Web;
using GalvaVio.Web.DataAccess;

namespace GalvaVio.Web
{
    #region PReportInit
    /// <summary>
    /// 参数
    /// </summary>
    [Proc("Sys_Pr_Report_Init")]
    public class PReportInit : StoredProc
    {
        /// <summary>
        /// Each of the four types declares just this ReportId string field.
        /// </summary>
        public String ReportId;
    }
    #endregion

    #region PReportCondiInit
    /// <summary>
    /// 参数
    /// </summary>
    [Proc("Sys_Pr_ReportCondi_Init")]
    public class PReportCondiInit : StoredProc
    {
        public String ReportId;
    }
    #endregion

    #region PReportRelationTable
    /// <summary>
    /// 参数
    /// </summary>
    [Proc("Sys_Pr_ReportRelationTable")]
    public class PReportRelationTable : StoredProc
    {
        public String ReportId;
    }
    #endregion

    #region PReportCustomInit
    /// <summary>
    /// 参数
    /// </summary>
    [Proc("Sys_Pr_ReportCustom_Init")]
    public class PReportCustomInit : StoredProc
    {
        public String ReportId;
    }
    #endregion
}
