/*
 * Serves the list page, editor and lookup calls for user-defined reports. Listing keeps only valid
 * reports and sets each row's CanBrowse from the matching menu function. Deleting removes both the
 * report and that menu. Saving takes two calls: SaveRelationData writes the report record, its
 * menu function, its system report row and its column setup, then SaveRtCustom saves the filter
 * conditions and marks the report valid. A menu function is matched by exact name plus a FuncUrl
 * that is either the bare report id or the AutoQuery page URL carrying it. String values formatted
 * into filter text here go through EscapeSqlValue.
 */
namespace PelmeRa.Web.Controllers.Report
{
    using GalvaVio.Web;
    using ElleRio;
    using ZalvoRa.Core;
    using PelmeRa.Bll;
    using PelmeRa.Bll.NewReport;
    using PelmeRa.Model;
    using PelmeRa.Model.NewReport;
    using PelmeRa.Web.Controllers.Page;
    using PelmeRa.Web.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Net.Http;
    using System.Web;
    using System.Web.Http;
    using PowerItem = PelmeRa.Web.PowerItem;

    /// <summary>
    /// 报表自定义列表
    /// </summary>
    public class NewReportCustomController : ListPageController<ReportTableStrSql>
    {

        protected override string GetFuncId()
        {
            //报表菜单Id-报表自定义（固定）
            return "1217";
        }

        /// <summary>
        /// The list always restricts to IsValid='1'; SqlUtil.AndQDoubleLike adds the client's
        /// ReportName as a like-condition on a.ReportName.
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            dynamic param = obj;
            string reportName = param.ReportName;
            string filter = " IsValid='1' ";
            SqlUtil.AndQDoubleLike(ref filter, "a.ReportName", reportName);
            return filter;
        }

        protected override object OnGetData(EntityParams pm)
        {
            List<ReportTableStrSql> reports = base.OnGetData(pm) as List<ReportTableStrSql>;
            // Each row runs its own menu lookup, so the number of queries grows with the number of
            // rows returned.
            foreach (var item in reports)
            {
                // FuncUrl may hold either the full AutoQuery URL with the report id or the bare
                // id, so both forms are tested. FirstOrDefault keeps only the first match.
                SysFunc func = SysFuncBiz.Proxy.ListByParams(new EntityParams
                {
                    SqlFilter = string.Format("a.Name='{0}' and (a.FuncUrl='../NewCommon/AutoQuery.aspx?ReportId={1}' or a.FuncUrl='{1}')", EscapeSqlValue(item.ReportName), EscapeSqlValue(item.Reportid))
                }).FirstOrDefault();
                // Reports with no matching menu keep the CanBrowse value they already had.
                if (func != null)
                {
                    PowerItem pitem = this.GetPowerItemByFuncId(func.Id);
                    item.CanBrowse = pitem.CanBrowse;
                }
            }
            return reports;
        }

        /// <summary>
        /// 删除报表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ObjResult DeleteReport(string rptId)
        {
            ObjResult result = new ObjResult();
            try
            {
                if (!string.IsNullOrEmpty(rptId))
                {
                    int rptIdint;
                    // A non-numeric id throws, and the catch below turns the exception text into
                    // result.Msg.
                    if (!int.TryParse(rptId, out rptIdint))
                    {
                        throw new Exception("参数无效");
                    }
                    // The name and Reportid are read before deletion because the menu lookup below
                    // needs them. If Load returns null, the resulting exception is reported
                    // through Msg.
                    ReportTableStrSql rptmodel = ReportTableStrSqlBiz.Proxy.Load(rptId);
                    string reportid = rptmodel.Reportid;
                    ReportTableStrSqlBiz.Proxy.DeleteCustomReport(rptIdint, reportid);
                    SysFunc func = SysFuncBiz.Proxy.ListByParams(new EntityParams
                    {
                        SqlFilter = string.Format("a.Name='{0}' and (a.FuncUrl='../NewCommon/AutoQuery.aspx?ReportId={1}' or a.FuncUrl='{1}')", EscapeSqlValue(rptmodel.ReportName), EscapeSqlValue(reportid))
                    }).FirstOrDefault();
                    // Status becomes 1 only when the menu is found and deleted. When no menu is
                    // found, the report has already been deleted, yet only Msg is set.
                    if (func != null)
                    {
                        SysFuncBiz.Proxy.Delete(func.Id);
                        result.Status = 1;
                    }
                    else
                    {
                        result.Msg = "找不到该自定义报表";
                    }
                }
                else
                {
                    result.Msg = "自定义报表Id不能为空";
                }
            }
            catch (Exception ex)
            {
                result.Msg = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 加载页头
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override object  OnLoadPage(ReportTableStrSql entity)
        {
            // The header data is the full module list, fetched with empty parameters.
            return new { Modulelist = SysModuleBiz.Proxy.ListByParams(new EntityParams()) };
        }

        protected override void OnNewEntity(ReportTableStrSql entity)
        {
            // The default name is the fixed prefix plus today's date in yyyy-MM-dd form. The memo
            // repeats that name, the current time in the culture's long "F" format, and the
            // session user's name.
            entity.ReportName = string.Format("自定义报表{0}", DateTime.Now.ToString("yyyy-MM-dd"));
            string createDateStr = string.Format("{0:F}", DateTime.Now);
            entity.Mome = string.Format("{0}，创建时间:{1}，创建人:{2}", entity.ReportName, createDateStr, Sess.User.Name);
            // Empty lists, not null, so the editor starts with no columns, setup rows or
            // conditions.
            entity.RptRelationCols = new List<BaseColMapping>();
            entity.ReportCustomSetupDetails = new List<ReportCustomSetup>();
            entity.SysReportCondiDetails = new List<SysReportCondi>();
        }


        /// <summary>
        /// 加载实体
        /// </summary>
        /// <returns></returns>
        protected override void OnLoadEntity(ReportTableStrSql entity)
        {
            // Setup rows and conditions are keyed by SysReportId equal to the entity's Reportid.
            entity.ReportCustomSetupDetails = ReportCustomSetupBiz.Proxy.ListByParams(new EntityParams
            {
                SqlFilter = string.Format(" SysReportId='{0}' ", EscapeSqlValue(entity.Reportid))
            });
            List<BaseColMapping> RptRelationCols = new List<BaseColMapping>();
            entity.ReportCustomSetupDetails.ForEach(i =>
                        {
                            // Strips the unit so the editor gets a bare number, e.g. "120px"
                            // becomes "120". A null Width would throw here.
                            i.Width = i.Width.Replace("px", "");
                            // Each setup row becomes a column mapping: ColCode stays ColCode,
                            // ColumnDesc becomes ColName and ColumnCode becomes MapKey.
                            RptRelationCols.Add(new BaseColMapping()
                            {
                                ColCode = i.ColCode
                                ,
                                ColName = i.ColumnDesc
                                ,
                                MapKey = i.ColumnCode,
                                DbType = i.DbType
                            });
                        });
            entity.RptRelationCols = RptRelationCols;
            entity.SysReportCondiDetails = SysReportCondiBiz.Proxy.ListByParams(new EntityParams()
            {
                SqlFilter = string.Format(" SysReportId='{0}' ",EscapeSqlValue(entity.Reportid))
            });
            
            // The base call runs after the detail lists are filled.
            base.OnLoadEntity(entity);
        }

        [System.Web.Http.HttpGet]
        public object GetFuncGroupData(string ModuleId)
        {
            // ModuleId is passed unchanged to the business layer.
            string sqlFilter = ModuleId;
            string orderStr = string.Empty;
            return new { FuncGrouplist = ReportTableMapkeyBiz.Proxy.GetReportFuncGroupData(sqlFilter) };
        }

        [System.Web.Http.HttpGet]
        public object GetTableMapkeyData(string primarykey)
        {
            string orderStr = string.Empty;
            return new { MapkeyTablelist = ReportTableMapkeyBiz.Proxy.GetTableMapkeyData(primarykey) };
        }

        [System.Web.Http.HttpGet]
        public object GetRelationCol(string tableCode, string tableLevel)
        {
            // Both {0} placeholders get the same escaped tableCode.
            string sqlFilter = "a.tableCode='{0}'";
            // An empty tableLevel or "1" returns every column of the table. Any other level, e.g.
            // "2", also excludes columns whose code appears as a mapkey of that table in
            // BasetableColMapping.
            if (!string.IsNullOrEmpty(tableLevel) && tableLevel != "1")
            {
                sqlFilter = sqlFilter + "  and a.colCode not in(select mapkey from BasetableColMapping where tablecode ='{0}')";
            }
            List<BaseColMapping> colMappings = ReportBaseColMappingBiz.Proxy.ListByParams(new EntityParams
            {
                OrderBy = "Id",
                SqlFilter = string.Format(sqlFilter, EscapeSqlValue(tableCode))
            });
            return new { RelationsColAry = colMappings };
        }

        [System.Web.Http.HttpPost]
        public ObjResult SaveRelationData(dynamic data)
        {
            ObjResult result = new ObjResult();
            try
            {
                string sysReportId = data.sysReportId;
                string reportid = data.reportid;
                string reportName = data.reportName;
                string reportMemo = data.reportMemo;
                string funcGroupid = data.funcGroupid;  //菜单组标识
                string moduleid = data.moduleid;        //系统模块标识
                // Only "1" takes the edit branch, and the insert path below requires exactly "0".
                // Any other value passes the duplicate-name check yet then follows the update
                // path.
                string hidSate = data.hidSate;          //页面状态  1:编辑 非1:添加
                string primarykey = data.primarykey;
                string hidKey = data.hidKey;            //编辑数据时用于更新列数据设置
                string tableName = "";                  //报表编辑时候，先通过报表名称查出制表格式名称用于删除菜单Url用
                ReportTableStrSql reportTableStrSql = new ReportTableStrSql();
                EntityParams pm = new EntityParams();
                //非编辑状态下要验证当前报表名称是否存在
                if (hidSate != "1")
                {
                    // Duplicate names are checked only against valid reports.
                    pm.SqlFilter = string.Format(" IsValid=1 and a.ReportName='{0}'", EscapeSqlValue(reportName));
                    if (ReportTableStrSqlBiz.Proxy.ListByParams(pm).Count > 0)
                    {
                        result.Msg = "该报表名称已存在，请重新输入。";
                        return result;
                    }
                }
                else
                {
                    // Edit mode needs hidKey. A non-numeric key makes int.Parse throw, which the
                    // catch reports. The record from Load replaces the object whose Id was just
                    // set.
                    if (hidKey != null)
                    {
                        reportTableStrSql.Id = int.Parse(hidKey);
                        reportTableStrSql = ReportTableStrSqlBiz.Proxy.Load(hidKey);
                        // The old name is kept so the old menu can be found and replaced even when
                        // the report is renamed.
                        tableName = reportTableStrSql.ReportName;
                    }
                    else
                    {
                        result.Msg = "查询报表异常，请重新打开页面。";
                        return result;
                    }
                }

                string rptId = "";
                // These fields come from the request. StrSql, Creater and Modify are cleared and
                // CreateDate is reset to now, also when editing.
                reportTableStrSql.Primarykey = primarykey;
                reportTableStrSql.ModuleId = moduleid;
                reportTableStrSql.FuncGroupID = funcGroupid;
                reportTableStrSql.ReportName = reportName;
                reportTableStrSql.StrSql = "";
                reportTableStrSql.CreateDate = DateTime.Now;
                reportTableStrSql.Creater = "";
                reportTableStrSql.Modify = "";
                reportTableStrSql.Mome = reportMemo;


                //先验证菜单表(Name)和表账簿配置表(ReportName)中是否有相同的名称如果有则提示  
                pm.SqlFilter = string.Format(" (A.Name='{0}' OR A.Name='{1}' ) and isnull(iscustom,'0')<>'1'", EscapeSqlValue(reportTableStrSql.ReportName), EscapeSqlValue(tableName));
                // The pm instance is reused with a new filter. Only menus whose iscustom is not
                // '1' (null counts as '0') block the save. In add mode tableName is empty, so
                // A.Name='' is also tested.
                if (SysFuncBiz.Proxy.ListByParams(pm).Count > 0)
                {
                    result.Msg = "系统存在同名菜单，请重新输入。";
                    return result;
                }
                else
                {
                    //状态为添加  或者 修改时提示不存在则需要进行保存表账簿配置表 
                    if (hidSate != null && !string.IsNullOrEmpty(hidSate) && hidSate == "0")
                    {
                        // New reports start invalid until SaveRtCustom marks them valid. The id
                        // written into the menu and system report is Reportid plus "_" plus the
                        // new row Id: reportid "A" saved as Id 15 gives "Ct_Query_A_15".
                        reportTableStrSql.IsValid = "0";
                        reportTableStrSql.Reportid = "Ct_Query_" + reportid;
                        reportTableStrSql = ReportTableStrSqlBiz.Proxy.SaveReportTableStrSql(reportTableStrSql);
                        rptId = reportTableStrSql.Reportid + "_" + reportTableStrSql.Id.ToString();
                    }
                    else
                    {
                        // Editing reuses the stored Reportid as the menu and system report id, and
                        // marks the report valid at once.
                        rptId = reportTableStrSql.Reportid;
                        reportTableStrSql.ModifyDate = DateTime.Now;
                        reportTableStrSql.IsValid = "1";
                        ReportTableStrSqlBiz.Proxy.Update(reportTableStrSql);
                    }
                }
                


                // Any menu still matching either name must be custom, since a non-custom match
                // would have ended the call above. These are removed so a single fresh menu can be
                // inserted.
                pm.SqlFilter = string.Format(" A.Name='{0}' OR A.Name='{1}'", EscapeSqlValue(reportTableStrSql.ReportName), EscapeSqlValue(tableName));
                foreach (var de in SysFuncBiz.Proxy.ListByParams(pm))
                {
                    SysFuncBiz.Proxy.Delete(de.Id);
                }
                //菜单表insert
                SysFunc sundr = new SysFunc();
                sundr.Name = reportTableStrSql.ReportName;
                sundr.FuncCaption = "浏览,导出,打印,设置"; //因为工具栏按钮唯一配置默认的
                sundr.FuncGrant = "0000";
                // The bare id is the second FuncUrl form that the menu lookups in this controller
                // accept.
                sundr.FuncUrl = string.Format("{0}", rptId);
                sundr.GroupFlag = "-1";
                sundr.Memo = reportTableStrSql.Mome;
                sundr.ModuleId = reportTableStrSql.ModuleId;
                sundr.FuncGroupId = reportTableStrSql.FuncGroupID;
                sundr.IsCustom = "1";
                SysFuncBiz.Proxy.Insert(sundr);

                //系统报菜单表insert
                SysReport sreport = new SysReport();
                sreport.Id = rptId;
                sreport.Name = reportTableStrSql.ReportName;
                sreport.Title = reportTableStrSql.ReportName;
                sreport.Module = "Account";
                sreport.Type = "0";
                sreport.QueryPeriod = 30;
                // Takes whatever Id sundr holds after Insert as the report's function number.
                sreport.FuncNo = sundr.Id;
                sreport.Iscustom = "1";
                sreport.StoredProcedure = "Rpt_Pr_Query_ReportCustom";
                // Same "0" test as above: insert in add mode, otherwise update the row keyed by
                // rptId.
                if (hidSate != null && !string.IsNullOrEmpty(hidSate) && hidSate == "0")
                {
                    SysReportBiz.Proxy.Insert(sreport);
                }
                else
                {
                    SysReportBiz.Proxy.Update(sreport);
                }

                //配置结构表基础结构
                List<ReportCustomSetup> listrcs = data.dataSetup.ToObject<List<ReportCustomSetup>>();
                // The column setup posted as dataSetup is converted and saved under the system
                // report id.
                ReportCustomSetupBiz.Proxy.UpdateListRptCtSetup(listrcs, sreport.Id);
                ReportTableStrSqlBiz.Proxy.UpdateReportCustomStrSql(sreport.Id, sundr.FuncUrl);
                // Data carries the system report id. Its last '_' segment is the record id that
                // SaveRtCustom loads.
                result.Data = sreport.Id;
                result.Status = 1;
                return result;
            }
            catch (Exception ex)
            {
                // Any failure is returned with a fixed prefix instead of being thrown.
                result.Msg = "创建自定义报表失败:" + ex.Message;
                return result;
            }
        }
 
        /// <summary>
        /// 获取条件设置列表
        /// </summary>
        /// <param name="sysReportId"></param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public object GetRtCondi(string sysReportId)
        {
           
            // Conditions are synced before listing, so the query sees the synced rows.
            ReportDataUtil.SyncReportCondi(sysReportId);
            List<SysReportCondi> condiList = SysReportCondiBiz.Proxy.ListByParams(new EntityParams
            {
                OrderBy = "DisplayIndex",
                SqlFilter = string.Format(" a.SysReportId='{0}' ", EscapeSqlValue(sysReportId))
            });
            // DisplayIndex is renumbered 1..n in the returned order, only in memory; nothing is
            // saved here.
            int i = 1;
            foreach (SysReportCondi item in condiList)
            {
                item.DisplayIndex = i;
                i++;
            }
            return new { CondiList = condiList };
        }

        /// <summary>
        /// 制停报表条件设置数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult SaveRtCustom(dynamic data)
        {
            ObjResult result = new ObjResult();
            try
            {
                string rptId = "";
                bool canBrowse = false;
                // The report id comes from the first condition only. An empty list leaves rptId
                // empty and skips the validity update.
                List<SysReportCondi> reportCondis = data.configData.ToObject<List<SysReportCondi>>();
                if (reportCondis.Count > 0)
                {
                    rptId = reportCondis[0].SysReportId;
                }
                if (!string.IsNullOrEmpty(rptId))
                {
                    // Split always returns at least one element, so the last segment is used:
                    // "Ct_Query_A_15" yields "15", which is loaded as the report record id.
                    string[] rptIdArrary = rptId.Split('_');
                    if (rptIdArrary.Length > 0)
                    {
                        string txtCreateReportTableId = rptIdArrary[rptIdArrary.Length - 1];
                        ReportTableStrSql rptStrSql = ReportTableStrSqlBiz.Proxy.Load(txtCreateReportTableId);
                        // This marks the report valid and completes the two-step creation begun in
                        // SaveRelationData.
                        rptStrSql.IsValid = "1";
                        ReportTableStrSqlBiz.Proxy.Update(rptStrSql);
                        SysFunc func = SysFuncBiz.Proxy.ListByParams(new EntityParams
                        {
                            SqlFilter =  string.Format("a.Name='{0}' and (a.FuncUrl='../NewCommon/AutoQuery.aspx?ReportId={1}' or a.FuncUrl='{1}')", EscapeSqlValue(rptStrSql.ReportName), EscapeSqlValue(rptStrSql.Reportid))
                        }).FirstOrDefault();
                        // canBrowse stays false when no matching menu exists.
                        if (func != null)
                        {
                            PowerItem pitem = this.GetPowerItemByFuncId(func.Id);
                            canBrowse = pitem.CanBrowse;
                        }
                    }
                }
                // Each condition is updated one at a time. An exception partway through leaves the
                // earlier updates saved and is reported through Msg.
                reportCondis.ForEach(o => {
                    SysReportCondiBiz.Proxy.Update(o);
                });
                result.Data = new { CanBrowse = canBrowse };
                result.Status = 1;
                return result;
            }
            catch (Exception ex)
            {
                result.Msg = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside its quoted SQL literal, e.g. a'b becomes
        /// a''b. Null is returned as null, which string.Format writes as empty text.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
