/*
 * Handles report views and report conditions for a report page: deleting and reading saved views,
 * and reading and bulk-saving condition settings. Lazily built properties feed each other:
 * ViewConfig reads SysReportView, and when the stored config has no custom captions it builds them
 * from Columns. Columns loads the displayed setup rows and drops price columns the user may not
 * see. The write endpoints catch exceptions and report Status 1 on success, or Status 0 with the
 * exception message on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll.NewReport;
using PelmeRa.Model;
using PelmeRa.Model.NewReport;
using PelmeRa.Web.Classes;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json;

namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : BasePageController
    {


        #region api

        [HttpPost]
        public ObjResult DeleteView(dynamic obj)
        {
            var objResult = new ObjResult();
            try
            {
                // Status becomes 1 whenever ViewId is present, even when it is blank and nothing
                // is deleted; a null ViewId leaves Status at its default.
                if (obj.ViewId != null)
                {
                    if (!string.IsNullOrEmpty(obj.ViewId.ToString()))
                    {
                        SysReportViewBiz.Proxy.Delete(obj.ViewId.ToString());
                    }
                    objResult.Status = 1;
                }
            }
            catch (Exception ex)
            {
                objResult.Status = 0;
                objResult.Msg = ex.Message;
            }
            return objResult;
        }

        public string GetViewConfig(string viewId)
        {
            // The whole view record is serialized, so its ViewConfig reaches the client as a JSON
            // string nested inside the outer JSON.
            return JsonConvert.SerializeObject(SysReportViewBiz.Proxy.Load(viewId));
        }

        #endregion


        #region private method/property

        private List<SysReportSetup> Columns
        {
            get
            {
                // Loaded once per controller instance and reused afterwards; only rows with
                // DisplayFlag=1 for the current report are fetched before the price-permission
                // filter.
                if (_columns == null)
                {
                    _columns = SysReportSetupBiz.Proxy.ListByParams(new EntityParams()
                    {
                        SqlFilter = " DisplayFlag=1 AND SysReportID=" + SqlUtil.GetSQLValue(SysReportID)
                    });
                    _columns = getMappedPriceReportSetupList(_columns);
                }

                return _columns;
            }
        }

        private SysReportView SysReportView
        {
            get
            {
                if (_sysReportView == null)
                {
                    // An empty or zero view id yields a placeholder view with Id -1, owned by the
                    // current user, whose config has every field empty. It is not stored in
                    // _sysReportView, so each read builds a new one.
                    if (string.IsNullOrEmpty(SysReportViewId) || BaseUtil.VarToInt(SysReportViewId) == 0)
                    {
                        return new SysReportView()
                        {
                            Id = -1,
                            ViewName = "",
                            SysOperId = Sess.User.ID,
                            SysReportId = SysReportID,
                            ViewConfig =
                                JsonConvert.SerializeObject(new ReportViewConfig()
                                {
                                    Columns = "",
                                    ColumnStats = "",
                                    Groups = "",
                                    OrderBys = "",
                                    CustomCaps = ""
                                })
                        };
                    }
                    else
                    {
                        _sysReportView = SysReportViewBiz.Proxy.Load(SysReportViewId.ToString());
                    }
                }

                return _sysReportView;
            }
        }

        private ReportViewConfig ViewConfig
        {
            get
            {
                if (_viewConfig == null)
                {
                    // This branch is reached when Load returns null for a nonzero id, and an empty
                    // config is used instead.
                    if (SysReportView == null)
                    {
                        _viewConfig = new ReportViewConfig();
                    }
                    else
                    {
                        _viewConfig =
                            JsonConvert.DeserializeObject<ReportViewConfig>(SysReportView.ViewConfig);
                    }

                    // With no saved captions, defaults come from the trimmed code and header of
                    // each column, e.g. Qty/"Quantity " and Amt/"Amount" give
                    // "Qty=Quantity;Amt=Amount".
                    if ((_viewConfig.CustomCaps ?? "") == "")
                    {
                        _viewConfig.CustomCaps =
                            string.Join(";", Columns.Select(o => o.ColumnCode.Trim() + "=" + o.ColumnHeader.Trim()).ToArray());
                    }
                }

                return _viewConfig;
            }
        }
        
        public List<SysReportSetup> getMappedPriceReportSetupList(List<SysReportSetup> ReportSetupList)
        {
            List<string> hideCulomn = new List<string>();
            // A price type of 0 marks a column as not price-related; any other type hides the
            // column unless the user holds that price power.
            foreach (SysReportSetup setup in ReportSetupList)
            {
                ActualPriceMappedPriceType t = WebSoftGlobal.Adapter.QueryPage_GetMappedPriceType(SysReportID, setup.ColumnCode, setup.ColumnHeader);
                if ((t != 0) && (!WebSoftGlobal.Adapter.GetUserPricePower(t)))
                {
                    hideCulomn.Add(setup.ColumnCode);
                }
            }
            // Filtering by code removes every row that shares a hidden code; when nothing is
            // hidden, the same list instance is returned.
            if (hideCulomn.Count > 0)
            {
                ReportSetupList = ReportSetupList.FindAll(c =>
                {
                    return !hideCulomn.Contains(c.ColumnCode);
                });
            }
            return ReportSetupList;
        }
        #endregion


        #region 报表条件

        [HttpGet]
        public List<SysReportCondi> GetSysReportAllConditionIncludeColumns(string sysReportId)
        {
            // 同步报表条件
            ReportDataUtil.SyncReportCondi(sysReportId);

            // The read runs after the sync so that newly synced conditions are included, sorted by
            // DisplayIndex.
            return SysReportCondiBiz.Proxy.ListByParams(new EntityParams()
            {
                OrderBy = "DisplayIndex",
                SqlFilter = " a.SysReportId=" + SqlUtil.GetSQLValue(sysReportId) + " "
            });
        }

        public ObjResult SaveCoditionSetting(dynamic obj)
        {
            ObjResult objResult = new ObjResult();
            try
            {
                List<SysReportCondi> condisList = JsonConvert.DeserializeObject<List<SysReportCondi>>(
                    obj.configData.ToString());

                // Updates run one at a time. If one throws, the earlier ones have already been
                // sent to Update, the rest are skipped, and the error is returned as Status 0. An
                // empty list still gives Status 1.
                condisList.ForEach(o =>
                {
                    SysReportCondiBiz.Proxy.Update(o);
                });

                objResult.Status = 1;
            }
            catch (Exception ex)
            {
                objResult.Status = 0;
                objResult.Msg = ex.Message;
            }

            return objResult;
        }

        #endregion
    }
}
