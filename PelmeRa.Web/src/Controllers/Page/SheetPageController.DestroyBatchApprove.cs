/*
 * Provides two web endpoints on the generic sheet page controller: one voids a single sheet and
 * one approves many sheets in one call. DoDestroy logs the action and loads the entity through the
 * service client for EntityType. It voids the sheet only when the sheet is approved and no batch
 * stock flow exists for its id. DoBatchApprove parses a JSON list of ids and runs the overridable
 * hooks OnLoadEntity, OnValidate and OnApprove on each loaded sheet. It merges the per-sheet
 * outcomes into one ObjResult.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using System.Text;
using System.Web;
using GalvaVio.Web;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using Newtonsoft.Json;

namespace PelmeRa.Web.Controllers.Page
{
    public partial class SheetPageController<T> : ListPageController<T> where T : Entity
    {
        [System.Web.Http.AcceptVerbs("GET", "POST")]
        public ObjResult DoDestroy(dynamic obj)
        {
            ObjResult obResult = new ObjResult();

            string objId = obj.id.ToString();
            try
            {
                // PageName arrives as a JSON token, so .Value yields its text; a missing name
                // becomes an empty string in the log entry.
                string name = obj.PageName == null ? "" : obj.PageName.Value;
                Share.LogAction(name, string.Format("作废{0}{1}", name, objId), "", "");

                dynamic  temObj=WebGlobal.CreateSvcClient(this.EntityType).Load( objId );
                // ApproveFlag is read by reflection and its text is compared, so a bool true
                // matches "True". If the entity lacks that property, the exception is caught and
                // reported below.
                if (temObj.GetType().GetProperty("ApproveFlag").GetValue(temObj, null).ToString() == "True")
                {
                    // A stock flow record keyed by this sheet id blocks voiding, even though the
                    // sheet is approved.
                    if (EntityBiz<BatchManagementStockFlowBiz, BatchManagementStockFlow>.Proxy.IsExist(objId))
                    {
                        obResult.Status = 0;
                        obResult.Msg = "该单据中存在有效期商品，不能作废！";
                    }
                    else {

                        // The caller gets OnDestroy's own result, so its status and message are
                        // not changed here.
                        return this.OnDestroy(objId);
                    }
                }
                else
                {
                    obResult.Status = 0;
                    obResult.Msg = "此单据还没审核，不能作废！";
                }

            }
            catch (Exception)
            {
                // Failures in LogAction, Load, the reflection read or IsExist all end up in this
                // one generic failure message.
                obResult.Status = 0;
                obResult.Msg = "作废失败";
            }
            return obResult;
        }

        /// <summary>
        /// 作废实体信息
        /// </summary>
        /// <param name="id">实体编号</param>
        protected virtual ObjResult OnDestroy(string id)
        {
            ObjResult obResult = new ObjResult();
            try
            {
                // An exception from Destroy is swallowed, and the method reports Status 0 with the
                // failure text.
                WebGlobal.CreateSvcClient(this.EntityType).Destroy(id);
            }
            catch (Exception)
            {
                obResult.Status = 0;
                obResult.Msg = "作废失败";
            }
            return obResult;



        }
        /// <summary>
        /// 批量审核方法
        /// </summary>
        [System.Web.Http.AcceptVerbs("GET", "POST")]
        public ObjResult DoBatchApprove(dynamic obj)
        {
            ObjResult obResult = new ObjResult();
            string name = obj.PageName == null ? "" : obj.PageName.Value;
            Share.LogAction(name, string.Format("批量审核{0}：{1}", name, obj.approveingSheetIds.ToString()), "", "");
            // The token is turned back into JSON text and parsed as strings, for example
            // ["A1","B2"] gives two ids.
            var ids = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(obj.approveingSheetIds.ToString());
            bool sucess = false;
            StringBuilder successNum = new StringBuilder();



            foreach (string id in ids)
            {
                // An id whose entity cannot be loaded is skipped with no message.
                var entity = this.LoadEntity(id);
                if (entity != null)
                {
                    this.OnLoadEntity(entity);

                    obResult = OnValidate(entity);
                    if (obResult.Status == 0)
                    {
                        successNum.AppendFormat("单据【{0}】：{1}</br>", id, obResult.Msg);                        
                    }
                    else
                    {
                        obResult = OnApprove(id);
                        if (obResult.Status == 1)
                        {
                            sucess = true;
                        }
                        // This is logged after every approval attempt, whatever status OnApprove
                        // returned.
                        Share.LogAction(name, string.Format("审核{0}{1}", name, id), "", "");
                    }
                }
            }
            // obResult still holds the last sheet's result. For ids A then B, where A approves and
            // B fails validation, Status becomes 1 because A succeeded.
            if (sucess)
            {
                obResult.Status = 1;
            }
            // The collected validation messages replace any message from OnApprove. The result is
            // empty when every sheet passed validation.
            obResult.Msg = successNum.ToString();
            return obResult;
        }






    }
}
