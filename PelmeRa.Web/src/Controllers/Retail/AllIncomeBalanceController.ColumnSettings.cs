/*
 * Stores and reads per-user grid column settings for this controller's pages. A POST action parses
 * a column-width setting from JSON and saves it under the current user's ID, while a read method
 * returns the saved settings for a page name and the session user. Both calls go through the
 * GridColumnSettingBiz proxy, and a nested class holds quick-search values.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Models;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
namespace PelmeRa.Web.Controllers.Retail
{
    public partial class AllIncomeBalanceController : Page.BasePageController
    {
        #region 点击列表头部拖拽调整列宽
        /// <summary>
        /// 调整列宽
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult SetColumnWidth(object obj)
        {
            var result = new ObjResult();
            if (obj!=null)
            {
                try
                {
                    // The posted object's string form is parsed as JSON; a parse error and any
                    // exception while saving both land in the catch and give the same error result
                    // as null input.
                    SysColSetting colSetting = JsonConvert.DeserializeObject<SysColSetting>(obj.ToString());
                    EntityBiz<GridColumnSettingBiz, SysColSetting>.Proxy.SetColumnWidth(colSetting, user.ID, null);
                    // Status 1 marks success and leaves Msg unset.
                    result.Status = 1;
                }
                catch (Exception)
                {
                    result.Status = 0;
                    result.Msg = "参数有误";
                }
            }
            else
            {
                result.Status = 0;
                result.Msg = "参数有误";

            }
            return result;
        }

        #region 查询自定义列信息
        /// <summary>
        /// 根据pageName，查询自定义列信息
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public List<SysColSetting> GetColSettingDataByDB(string pageName)
        {

            var operatorID = Sess.User.ID;
            // Settings are filtered by both page name and operator, so each user gets only their
            // own saved layout.
            return EntityBiz<GridColumnSettingBiz, SysColSetting>.Proxy.ListBySqlParams(pageName, operatorID, null);
        }
        #endregion

        #endregion

        #region 查询变量，用来保存快速搜索
        public class QueryParam
        {
            public string BranchId { get; set; }
            public string OperatorId { get; set; }
            public string[] BeginDate { get; set; }
            public string BranchName { get; set; }
        }
        #endregion

    }
}
