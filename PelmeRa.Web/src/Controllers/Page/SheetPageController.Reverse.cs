/*
 * Handles reversal requests for a sheet. DoReverse logs the request, loads the sheet through a
 * service client for EntityType, and requires its ApproveFlag to read "True". It then requires
 * CheckBatchStockFlow to find no batch stock flow record before handing the id to the overridable
 * OnReverse. Any exception is reported as Status 0 with its message.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.Http;
using System.Web.Mvc;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalvaVio.Web;
using LanteTec.Bll;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using System.Text.RegularExpressions;
namespace PelmeRa.Web.Controllers.Page
{
    public partial class SheetPageController<T> : ListPageController<T> where T : LanteTec.Model.Entity
    {
        private List<string> uploadedEntryList = new List<string>();
        private static readonly Regex REG_ILLEGAL_REPLACEMENT = new Regex("[.\\,' \"]");
        private static string ExistEmptyPkEntryViewStateKey = "ExistEmptyPkEntry";

        public SheetPageController()
        {
        }

        /// <summary>
        /// 按ID的红冲票据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Get", "Post")]
        public ObjResult DoReverse(dynamic obj)
        {
            ObjResult mdl = new ObjResult();
            // Read before the try block, so a failing conversion of obj.id here is not turned into
            // an ObjResult.
            string sheetId = obj.id;
            try
            {

                // A missing PageName becomes an empty string, and the log text is then "红冲"
                // followed by the id alone.
                string pageName = obj.PageName == null ? "" : obj.PageName.Value;
                string sendMsg = "红冲" + pageName + sheetId;
                Share.LogAction(pageName, sendMsg, "", "");

                object sheet = WebGlobal.CreateSvcClient(this.EntityType).Load(sheetId);//获取该数据实体
                // A boolean true prints as "True", so any other value, including false, means not
                // approved; a missing property or null value throws and ends in the catch below.
                if (sheet.GetType().GetProperty("ApproveFlag").GetValue(sheet, null).ToString() == "True")//已经审核了，才可以红冲
                {
                    if (!CheckBatchStockFlow(sheetId))     //如果单据中不包含批次商品，则进行红冲，否则不能红冲
                    {
                        // Whatever OnReverse returns is passed back unchanged.
                        mdl = OnReverse(sheetId);
                    }
                    else
                    {
                        mdl.Status = 0;
                        mdl.Msg = "此单据中有批次商品，不能红冲！";
                    }
                }
                else
                {
                    mdl.Status = 0;
                    mdl.Msg = "此单据还没审核，不能红冲！";
                }
            }
            catch (Exception ex)
            {
                mdl.Status = 0;
                mdl.Msg = ex.Message;
            }
            return mdl;
        }
        /// <summary>
        /// 重写反审方法，基本的在这里实现
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        protected virtual ObjResult OnReverse(string sheetId)
        {
            // Derived controllers override this to do the actual reversal.
            return new ObjResult();
        }
        protected virtual bool CheckBatchStockFlow(string sheetId)
        {
            // Empty or null ids give false, so DoReverse goes on to OnReverse for them.
            return !string.IsNullOrEmpty(sheetId) && EntityBiz<BatchManagementStockFlowBiz, BatchManagementStockFlow>.Proxy.IsExist(sheetId);
        }
    }
}
