/*
 * Serves edit windows of the purchase controller by loading records on request. GetDataByIds picks
 * a loader by the request's type and then clears the session. GetEditData runs the pick query
 * first and only loads the full record when that query finds exactly one match.
 */
using LanteTec.Model;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.SessionState;
using MireLio.Common;
using LanteTec.Bll;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using VellaVio.Web;
using GalvaVio.Web;
using PelmeRa.Web.Controllers.Page;
using MireLio.BLL;
namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    ///  智能采购控制器
    /// </summary>
    public partial class AutoPurchaseController : BasePageController
    {

        private string ChangeToSqlInString(string str)
        {
            // Turns a semicolon list into a quoted SQL IN list: "a;o'k;" trims to "a;o'k", doubles
            // the quote, and becomes "'a','o''k'". Null or empty input gives "".
            if (!string.IsNullOrEmpty(str))
            {
                str = str.TrimEnd(';');
                str = str.Replace("'", "''");
                str = "'" + str.Substring(0, str.Length).Replace(";", @"','") + "'";
            }
            else
            {
                str = "";
            }
            return str;
        }
        /// <summary>
        /// 按ID获取数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Post")]
        public dynamic GetDataByIds(dynamic obj)
        {
            string type = obj.type;
            dynamic listInfo = null;

            // Only type "1" passes the whole request on; any other type, or none, loads by
            // QueryParam and Param.
            if (!string.IsNullOrEmpty(type) && type == "1")
            {
                listInfo = OnGetDataByIds(obj);
            }
            else
            {
                listInfo = OnGetDataById(obj.QueryParam, obj.Param);
            }

            ClearSession();//GetDataByIds可能被编辑窗口调用，需要清理缓存
            return listInfo;
        }
        [System.Web.Http.AcceptVerbs("Post")]
        /// <summary>
        /// 加载编辑数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public dynamic GetEditData(dynamic obj)
        {
            PagedList result = GetPickData(obj);
            // With zero or several matches, the pick page's rows are returned instead of one
            // record.
            if (result.TotalCount == 1)
            {
                List<Entity> list = new List<Entity>();
                // IsImport is set to false whether Param was sent or not.
                if (obj.Param == null)
                {
                    obj.Param = JObject.Parse("{IsImport:false}");
                }
                else
                {
                    obj.Param.IsImport = false;
                }
                dynamic data = OnGetDataById(obj.QueryParam, obj.Param);
                // A DataTable is returned as is; any other result is wrapped in a one-item list,
                // so the caller always gets a collection.
                if (data.GetType().Name == "DataTable")
                {
                    return data;
                }
                list.Add(data);
                return list;
            }
            else
            {
                return result.DataList;
            }
        }
    }
}
