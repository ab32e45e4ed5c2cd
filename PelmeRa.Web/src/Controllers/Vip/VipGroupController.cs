/*
 * Serves the VIP group sheet. Its SheetPageController hooks filter the list by Id and Name and
 * supply labels and salesmen for the list page. They also load, validate and save the group's
 * conditions as entry and setting rows. Conditions travel as JSON in VipGroup.ConditionData, which
 * is deserialized into VipGroupSettingCondiModel in both OnValidate and OnSaveEntity. After a
 * save, and on demand through RefreshVipGroup, VipGroupCalculate runs for the group. Four POST
 * actions take a VipGroupCondi, and its groupInfo field carries a different value in each one.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using ZalvoRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using LanteTec.Bll;
using TellaVan.Model;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using PelmeRa.Web.Models.Promotion;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll.Vip;
using PelmeRa.Web.ViewModel;
using PelmeRa.Bll.SMS;
using PelmeRa.Bll.SysManagement;

namespace PelmeRa.Web.Controllers.Vip
{
    #region API
    public class VipGroupController :SheetPageController<VipGroup>
    {
        protected override string GetFuncId()
        {
            return "0697";
        }
        protected override string OnSqlFilter(object obj)
        {
            // Starts from an always-true predicate so each recognized key can be appended with
            // AND. Keys other than Id and Name are ignored, and a null filter returns just this
            // predicate.
            string sql = " 1=1  ";
            dynamic filterData = obj;
            if (filterData != null)
            {
                foreach (KeyValuePair<string, JToken> x in (JObject)filterData)
                {
                    if (x.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(x.Value));
                    }
                    else if (x.Key == "Name")
                    {
                        SqlUtil.AndQDoubleLike(ref sql, "a.Name", BaseUtil.VarToStr(x.Value));
                    }
                }
            }

            return sql;
        }
        

        protected override object OnLoadListPage()
        {
            string beginTime = user.SheetQueryDaysBegin;
            string endTime = user.SheetQueryDaysEnd;

            List<VipLabel> vipLabels = VipLabelBiz.Proxy.GetVipLabelList("");
            DataTable salesmanDt = OperatorBiz.Proxy.GetAllSalesMan();


            // Hands the label list and the salesman table to the list page as one anonymous
            // object.
            return new
            {
                vipLabels,
                salesmanDt//销售员
            };
        }
        [HttpPost]
        public ObjResult PasteVipLabel(VipGroupCondi con)
        {

            // The four actions share one pattern. Status starts at 0, and a failed check or a
            // caught exception returns that result with a message. Only a completed call reaches
            // Status 1 at the end.
            ObjResult objResult = new ObjResult { Status = 0, Msg = "" };
            try
            {
                string groupId = con.groupId;
                if (string.IsNullOrEmpty(groupId))
                {
                    objResult.Msg = "请选择会员群体";
                    return objResult;
                }



                string labels = con.groupInfo;
                // Here groupInfo holds a JSON-style array of label names. Brackets and quotes
                // become spaces and commas become semicolons. Example: ["Gold","New"] becomes Gold
                // ; New, which splits into "Gold " and " New"; each is trimmed before lookup.
                if (labels != null && labels != "" && labels != "[]")
                {
                    labels = labels.Replace('[', ' ').Replace(']', ' ').Trim();
                    labels = labels.Replace('\"', ' ').Trim();
                    labels = labels.Replace(',', ';').Trim();
                    string vipLabelIds = "";
                    if (labels.Length > 0)
                    {
                        string[] arr = labels.Split(';');

                        for (int i = 0; i <= arr.Length - 1; i++)
                        {
                            // Names with no matching label are skipped, so vipLabelIds holds only
                            // the ids that were found, each followed by a semicolon, e.g.
                            // "L1;L2;".
                            VipLabel vipModel = VipLabelBiz.Proxy.LoadByName(arr[i].Trim());
                            if (vipModel != null)
                            {
                                vipLabelIds += vipModel.Id + ";";
                            }
                        }
                    }
                    // This call is made even when none of the names matched a label.
                    VipLabelBiz.Proxy.PasteVipLabel(groupId, vipLabelIds);

                }
                else
                {
                    // Null, an empty string or "[]" ends here with Status 0.
                    objResult.Msg = "请选择会员群体标签";
                    return objResult;
                }

                Share.Log("会员群体", groupId+"打标签成功。" );
            }
            catch (Exception err)
            {
                objResult.Status = 0;
                objResult.Msg = err.Message;
                return objResult;
            }

            objResult.Status = 1;
            return objResult;
        }
        [HttpPost]
        public ObjResult SaveAssignSalesman(VipGroupCondi con)
        {

            ObjResult objResult = new ObjResult { Status = 0, Msg = "" };
            try
            {
                string groupId = con.groupId;
                if (string.IsNullOrEmpty(groupId))
                {
                    objResult.Msg = "请选择会员群体";
                    return objResult;
                }



                // For this action groupInfo is the salesman id, passed on unchecked together with
                // the current user's id.
                string salesmanId = con.groupInfo;

                VipGroupBiz.Proxy.AssignSalesMan(groupId, salesmanId, Sess.User.ID);

                Share.Log("会员群体", groupId + "分配营业员" + salesmanId + "成功。");
            }
            catch (Exception err)
            {
                objResult.Status = 0;
                objResult.Msg = err.Message;
                return objResult;
            }

            objResult.Status = 1;
            return objResult;
        }
        [HttpPost]
        public ObjResult SaveSendMessage(VipGroupCondi con)
        {

            ObjResult objResult = new ObjResult { Status = 0, Msg = "" };
            try
            {
                if (string.IsNullOrEmpty(con.groupId))
                {
                    objResult.Msg = "请选择会员群体";
                    return objResult;
                }


                // The SMS setting is read as a string and passed through BaseUtil.VarToStr with
                // "0" as the fallback. "0" and "2" stop the send with their own messages, and any
                // other value lets it proceed. The content check comes only after these setting
                // checks.
                string isAllowSendFlag = SysSettingBiz.Proxy.LoadByKey("Sms_AllowSend_Flag", "").Value;
                isAllowSendFlag = BaseUtil.VarToStr(isAllowSendFlag, "0"); //是否允许发送短信
                if (isAllowSendFlag == "0")
                {
                    objResult.Msg = "未开通短信服务，不能发送短信。";
                    objResult.Status = 0;
                    return objResult;
                }
                if (isAllowSendFlag == "2")
                {
                    objResult.Msg = "短信余额不足，不能发送短信。";
                    objResult.Status = 0;
                    return objResult;
                }
                if (string.IsNullOrEmpty(con.groupInfo))
                {
                    objResult.Msg = "短信内容不能为空。";
                    objResult.Status = 0;
                    return objResult;
                }


                // For this action groupInfo is the message text and smsClsId the template id.
                MsgToTempBiz.Proxy.SendMessageToVipGroup(con.groupId,con.smsClsId,con.groupInfo, Sess.User.ID);

                Share.Log("会员群体", con.groupId + "发送短信成功。");
            }
            catch (Exception err)
            {
                objResult.Status = 0;
                objResult.Msg = err.Message;
                return objResult;
            }

            objResult.Status = 1;
            return objResult;
        }

        [HttpPost]
        public ObjResult RefreshVipGroup(VipGroupCondi con)
        {

            ObjResult objResult = new ObjResult { Status = 0, Msg = "" };
            try
            {
                
                string groupId = con.groupId;
                if (string.IsNullOrEmpty(groupId))
                {
                    // A missing group id returns Status 0 with an empty message, unlike the other
                    // actions.
                    return objResult;
                }
                string salesmanId = con.groupInfo;
                // Recomputes the group with the same call that OnSaveAfter makes.
                VipGroupBiz.Proxy.VipGroupCalculate(groupId);
            }
            catch (Exception err)
            {
                objResult.Status = 0;
                objResult.Msg = err.Message;
                return objResult;
            }

            objResult.Status = 1;
            return objResult;
        }

        protected override object OnLoadPage(VipGroup entity)
        {
            //子表
            List<BaseVipGroupEntry> baseVipGroupEntry = new List<BaseVipGroupEntry>();
            List<BaseVipGroupSetting> baseVipGroupSetting = new List<BaseVipGroupSetting>();

            VipGroupSettingCondiModel condi = new VipGroupSettingCondiModel();

            bool canDelete = true;//允许删除
            bool canEdit = true;//允许修改
            // Existing groups rebuild the condition model from their stored entry and setting
            // rows, found by SheetId. IsUsed turns off editing, and IsSendGift turns off deletion.
            if (!entity.IsNewEntity)
            {
                List<VipGroupEntry> entry_Entitys = VipGroupEntryBiz.Proxy.ListByParams(new EntityParams { FieldName = "SheetId", FieldValue = entity.Id });
                baseVipGroupEntry = entry_Entitys.Select(s => (BaseVipGroupEntry)s).ToList();
                List<VipGroupSetting> setting_Entitys = VipGroupSettingBiz.Proxy.ListByParams(new EntityParams { FieldName = "SheetId", FieldValue = entity.Id });
                baseVipGroupSetting = setting_Entitys.Select(s => (BaseVipGroupSetting)s).ToList();
                condi.SetBaseVipGroupEntry(baseVipGroupEntry, baseVipGroupSetting);

                if (!string.IsNullOrWhiteSpace(entity.Id) && VipGroupBiz.Proxy.IsUsed(entity.Id))
                {
                    canEdit = false;
                }
                if (!string.IsNullOrWhiteSpace(entity.Id) && VipGroupBiz.Proxy.IsSendGift(entity.Id))
                {
                    canDelete = false;
                }
            }
            else//新增时
            {
                // New groups get fixed starting values in the condition model.
                condi.Consumptiontimes1 = "1";
                condi.Consumptiontimes2 = "10";
                 condi.Consumptiontimes3 = "1m";
                condi.TotalConsumptionAmount3 = "1m";
                condi.NonConsumerDate3 = "1m";
            }
            return new
            {
                condi,
                canDelete,
                canEdit
            };
        }

        protected override ObjResult OnValidate(VipGroup entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;

            if (string.IsNullOrEmpty(entity.Name))
            {
                result.Msg = "群体名称不能为空";
                return result;
            }
            string json = entity.ConditionData;
            VipGroupSettingCondiModel model = new VipGroupSettingCondiModel();
            // ConditionData is the JSON form of VipGroupSettingCondiModel; any non-empty message
            // from its Validate fails the save with that message.
            model = JsonConvert.DeserializeObject<VipGroupSettingCondiModel>(json);
            string msg = model.Validate();
            if (!BaseUtil.IsEmpty(msg))
            {
                result.Msg = msg;
                return result;
            }

            result.Status = 1;
            return result;
        }
        protected override void OnNewEntity(VipGroup entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            // The group number is taken from VipGroupBiz when the entity is created, along with
            // the operator, branch and creation time.
            entity.Id = VipGroupBiz.Proxy.GetVipGroupNo();
            entity.Remark = "";
        }
        protected override void OnLoadEntity(VipGroup entity)
        {
            string id = entity.Id;

        }
        protected override void OnSaveEntity(VipGroup entity)
        {
            string json = entity.ConditionData;
            VipGroupSettingCondiModel model = new VipGroupSettingCondiModel();
            model = JsonConvert.DeserializeObject<VipGroupSettingCondiModel>(json);
            List<BaseVipGroupEntry> baseVipGroupEntry = null;
            List<BaseVipGroupSetting> baseVipGroupSetting = null;
            // GetBaseVipGroupEntry fills both lists through ref using the group Id, and
            // SaveVipGroupEntity stores them under that Id.
            model.GetBaseVipGroupEntry(entity.Id, ref baseVipGroupEntry, ref baseVipGroupSetting);

            VipGroupBiz.Proxy.SaveVipGroupEntity(entity.Id, baseVipGroupEntry, baseVipGroupSetting);

        }

        protected override void OnSaveAfter(VipGroup entity)
        {
            // Recalculates the group after it is saved so it reflects the saved conditions.
            VipGroupBiz.Proxy.VipGroupCalculate(entity.Id);
        }

    }
    #endregion


    /// <summary>
    /// Request body shared by the POST actions. groupInfo carries label names, a salesman id or
    /// message text depending on the action, and smsClsId is read only when sending messages.
    /// </summary>
    public class VipGroupCondi
    {
        public string groupId;//会员群组
        public string groupInfo;//会员群组信息
        public string smsClsId;//短信模板Id
    }
}
