/*
 * Backs pages that have paging by saving, reading and resetting per-page grid-column and form-item
 * settings through the business proxies, each action returning an ObjResult whose Status is 1 on
 * success and 0 on failure. EntityType reads the DoGetEntityType hook, which returns null here;
 * ListPageController<T> overrides it to return typeof(T). The save and reset actions are
 * independent of each other and need no call order.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using LanteTec.Bll;
using PelmeRa.Bll;
using System.Net.Http;
using PelmeRa.Web.Controllers;

namespace PelmeRa.Web.Controllers.Page
{
    /// <summary>
    /// 为含有page分页功能的页面提供基类
    /// </summary>
    public class ListPageController : BasePageController
    {
        #region 表格列设置

        public string Get1()
        {
            return "Get-Test";
        }
        /// <summary>
        /// 获取页面实体类型
        /// </summary>
        public Type EntityType
        {
            // Not cached; the hook runs on each read, so a subclass override is seen at once.
            get { return DoGetEntityType(); }
        }

        /// <summary>
        /// 具体的获取页面实体类型函数
        /// </summary>
        protected virtual Type DoGetEntityType()
        {
            return null;
        }


        /// <summary>
        /// 保存表单项设置
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public ObjResult SaveFormItemSetting(dynamic obj)
        {
            ObjResult oRet = new ObjResult();
            // A missing data property and a payload that fails to parse or save both give Status 0
            // with the same message, so the client cannot tell them apart.
            if (obj.data != null)
            {
                try
                {
                    // data is turned back into JSON text and read as a list; the exception itself
                    // is dropped and only the fixed message is sent back.
                    List<SysFormItemSetting> formItems = JsonConvert.DeserializeObject<List<SysFormItemSetting>>(obj.data.ToString());
                    SysFormItemSettingBiz.Proxy.UpdateSysFormItemSetting(formItems);
                    oRet.Status = 1;
                }
                catch (Exception)
                {
                    oRet.Status = 0;
                    oRet.Msg = "参数有误";
                }
            }
            else
            {
                oRet.Status = 0;
                oRet.Msg = "参数有误";
            }
            return oRet;
        }
        public List<SysFormItemSetting> GetFormItemSettingDataByDB(string pageName)
        {
            return SysFormItemSettingBiz.Proxy.ListBySqlParams(pageName);
        }
        /// <summary>
        /// 重置表单项数据，根据用户ID和页面名，删除设置表内对应的记录
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult RecoverFormItemSetting(dynamic obj)
        {
            ObjResult oRet = new ObjResult();
            try
            {
                // pageName must be a JSON value token; when it is missing the access throws inside
                // the try, and that exception's message goes back in Msg.
                string pageName = obj.pageName.Value;
                SysFormItemSettingBiz.Proxy.DeleteSysFormItemSettingOfPage(pageName);
                oRet.Status = 1;
            }
            catch (Exception ex)
            {
                oRet.Status = 0;
                oRet.Msg = ex.Message;
            }
            return oRet;
        }
        /// <summary>
        /// 保存用户表格列的设置
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>

        public ObjResult SaveColSetting(dynamic obj)
        {
            ObjResult oRet = new ObjResult();
            if (obj.data != null)
            {
                try
                {
                    string userID = Sess.User.ID;
                    // Only the exact text "1" in IsPublic saves the columns under an empty user
                    // id, which this code marks as applying to everyone; when IsPublic is missing
                    // or holds any other value, the columns are saved for the current user.
                    if (obj.IsPublic != null && obj.IsPublic.Value == "1")
                    {
                        userID = "";//全部
                    }
                    List<SysColSetting> colSetting = JsonConvert.DeserializeObject<List<SysColSetting>>(obj.data.ToString());
                    GridColumnSettingBiz.Proxy.UpdateGridColumnSetting(colSetting, userID, null);
                    oRet.Status = 1;
                }
                catch (Exception)
                {
                    oRet.Status = 0;
                    oRet.Msg = "参数有误";
                }
            }
            else
            {
                oRet.Status = 0;
                oRet.Msg = "参数有误";
            }
            return oRet;
        }
        public List<SysColSetting> GetColSettingDataByDB(string pageName)
        {
            // Reads the settings for the current session user only.
            string userID = Sess.User.ID;
            return GridColumnSettingBiz.Proxy.ListBySqlParams(pageName, userID, null);
        }
        /// <summary>
        /// 重置表格列数据，根据用户ID和页面名，删除设置表内对应的记录
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult RecoverColSetting(dynamic obj)
        {
            ObjResult oRet = new ObjResult();
            try
            {
                string pageName = obj.pageName.Value;
                // initIsPublic must be present; only "1" gives true, and a missing value throws
                // and comes back as Status 0 with the message.
                bool initIsPublicSetting = obj.initIsPublic.Value == "1";
                GridColumnSettingBiz.Proxy.DeleteColSettingOfPage(pageName, user.ID, null, initIsPublicSetting);
                oRet.Status = 1;
            }
            catch (Exception ex)
            {
                oRet.Status = 0;
                oRet.Msg = ex.Message;
            }
            return oRet;
        }
        [HttpPost]
        public ObjResult SetColumnWidth(dynamic obj)
        {
            ObjResult oRet = new ObjResult();
            // A null body is refused with the same fixed message used for a bad payload.
            if (obj != null)
            {
                try
                {
                    // The whole body is read as a single column setting rather than from a data
                    // property, so the client posts the setting's fields directly.
                    SysColSetting colSetting = JsonConvert.DeserializeObject<SysColSetting>(obj.ToString());
                    GridColumnSettingBiz.Proxy.SetColumnWidth(colSetting, user.ID, null);
                    oRet.Status = 1;
                }
                catch (Exception)
                {
                    oRet.Status = 0;
                    oRet.Msg = "参数有误";
                }
            }
            else
            {
                oRet.Status = 0;
                oRet.Msg = "参数有误";
            }
            return oRet;
        }

        #endregion
    }
}
