/*
 * Saves a report page's column layout, posted as a dynamic JSON object, for the current user and
 * branch. If a view id is given, that view's stored visible-column list and captions are rewritten
 * first. When scope is "1", the page's existing settings are cleared before saving. Each posted
 * setting is then stamped with page, view, branch, user, search type and scope, and inserted or
 * updated. The print mode is saved last, and any exception comes back as Status 0 with its
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll.NewReport;
using PelmeRa.Model;
using GalvaVio.Web;
using Newtonsoft.Json;
using PelmeRa.Bll;
using GalvaVio;
using PelmeRa.Web.Models;
using TellaVan.Model;
using BelneFen;


namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : BasePageController
    {
        public ObjResult SaveColSetting(dynamic obj)
        {
            var result = new ObjResult();
            string sysReportId = obj.pageName.Value;
            string isScale = obj.IsScale.Value;
            bool isExsitPrint = (bool)obj.IsExistPrintMode.Value;
            string scope = obj.Scope.Value;  //0列设置,1视图配置
            string currScope = obj.currScope.Value; //0当前表格,1所有表格

            try
            {
                var userId = user.ID;
                List<SysReportColSetting> model = JsonConvert.DeserializeObject<List<SysReportColSetting>>(obj.configData.ToString());
                string viewIdText = obj.viewId?.Value?.ToString();
                // A missing or blank viewId becomes 0, meaning no view. "12" gives 12, while
                // non-numeric text throws and is reported as a failure.
                int viewId = int.Parse(string.IsNullOrWhiteSpace(viewIdText) ? "0" : viewIdText);
                string searchType = obj.searchType.Value.ToString();
                if (viewId > 0)
                {
                    var sysReportView = SysReportViewBiz.Proxy.Load(viewId.ToString());
                    var viewConfig = JsonConvert.DeserializeObject<ReportViewConfig>(sysReportView.ViewConfig);
                    // Only visible columns are kept, joined by ";" in posted order. For example, A
                    // visible with title "Amount" and B hidden give Columns "A" and CustomCaps
                    // "A=Amount".
                    viewConfig.Columns = string.Join(";", model.Where(o => o.IsVisible).Select(o => o.ColName));
                    viewConfig.CustomCaps = string.Join(";", model.Where(o => o.IsVisible).Select(o => o.ColName + "=" + o.Title));
                    sysReportView.ViewConfig = JsonConvert.SerializeObject(viewConfig);
                    SysReportViewBiz.Proxy.Update(sysReportView);
                }

                if (scope == "1")
                {
                    var operBranchId = user.OperBranchId;
                    var isDefault = "1";
                    //清空所有视图的方案中所有列设置，修改默认列
                    SysReportColSettingBiz.Proxy.DeleteColSettingOfPage(sysReportId, operBranchId, viewId, searchType, user.ID, isDefault);
                }
                foreach (var colSetting in model)
                {
                    colSetting.SysReportId = sysReportId;
                    colSetting.ViewId = viewId;
                    colSetting.BranchRegionId = user.OperBranchId;
                    colSetting.UserId = userId;
                    colSetting.SearchType = searchType;
                    colSetting.Scope = scope;
                    // Resetting Id to 0 forces the insert branch below, so these settings are
                    // added as new rows instead of overwriting the ids sent by the client.
                    if (scope == "1" || currScope == "1")
                    {
                        //自动生成新begin
                        colSetting.Id = 0;
                        //自动生成新end
                    }
                    if (colSetting.Id > 0)
                    {
                        // With a view, the whole entity is updated. Without one, the fields are
                        // passed one by one together with the current user id and scope.
                        if (viewId > 0)
                        {
                            SysReportColSettingBiz.Proxy.Update(colSetting);
                        }
                        else
                        {
                            SysReportColSettingBiz.Proxy.UpdateReportColSetting(colSetting.SysReportId, colSetting.ViewId, colSetting.ColName, colSetting.DisplayIndex, colSetting.IsVisible, colSetting.IsFrozen,
                              colSetting.Title, colSetting.Width, colSetting.Id, colSetting.IsPrintable, colSetting.BranchRegionId, userId, searchType, scope);
                        }
                    }
                    else
                    {
                        SysReportColSettingBiz.Proxy.Insert(colSetting);
                    }
                }

                // Runs only after every column setting has been written. An exception here is
                // caught below like any other.
                SavePrintMode(sysReportId, viewId, isScale, isExsitPrint);

                result.Status = 1;
                return result;
            }
            catch (Exception ex)
            {
                // Failures are not rethrown and reach the caller only through Status 0 and the
                // exception message.
                result.Status = 0;
                result.Msg = ex.Message;
                return result;
            }

        }

    }
}
