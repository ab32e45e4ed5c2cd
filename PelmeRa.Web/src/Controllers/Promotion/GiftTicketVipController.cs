/*
 * Manages gift-ticket activities of type "1" that are sent to members. The list page is filtered
 * to that type, to the user's operator branches, and to an optional id, name and date range. New
 * entities get defaults. Loaded entities get display names for their group or member targets. On
 * save, OnValidate decides whether the save goes ahead and OnSaveEntity stamps type, status,
 * validity dates and operator data. OnGetDataById looks up normal-status members by id or mobile,
 * and StopSendTicket ends an activity on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Model;
using Newtonsoft.Json;
using System.Data;
using PelmeRa.Bll;
using PelmeRa.Bll.Promotion;
using PelmeRa.Model.Promotion;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Promotion
{
    public partial class GiftTicketVipController : Page.SheetPageController<GiftTicketActivityM>
    {
        protected override string GetFuncId()
        {
            return "0365";
        }
        protected override object OnLoadListPage()
        {
            // The list page opens with the date range taken from the current user's query-day
            // settings.
            return new
            {
                OperDateFrom = user.SheetQueryDaysBegin,
                OperDateTo = user.SheetQueryDaysEnd
            };
        }
        protected override string OnSqlFilter(dynamic obj)
        {
            string activityId = obj.Id;
            string OperDateFrom = obj.OperDateFrom;
            string OperDateTo = obj.OperDateTo;
            string Name = obj.Name;

            // The base filter keeps only activity type '1', which is the same type OnSaveEntity
            // stamps, and only branches returned for the current user.
            string strFilter = @" a.ActivityType = '1' and a.OperBranchId in (select * from Sys_Fn_Select_OperatorBranch('"+Sess.User.ID+@"')) ";            
            SqlUtil.AndQDoubleLike(ref strFilter, "a.Id", activityId.VarToStr());
            SqlUtil.AndQDoubleLike(ref strFilter, "a.Name", Name.VarToStr());

            // The date range applies only when both ends are given. The upper bound gets " 23:59"
            // appended so the whole last day is included, and quotes are doubled inside the
            // literals.
            if ( (!string.IsNullOrEmpty(OperDateFrom)) && (!string.IsNullOrEmpty(OperDateTo)))      
            {
                strFilter+=@" and  a.OperDate >= '" + OperDateFrom.Trim().Replace("'", "''") + "' and a.OperDate <= '" + OperDateTo.Trim().Replace("'", "''") + @" 23:59'";
            }
            return strFilter;
        } 
        protected override void OnNewEntity(GiftTicketActivityM entity)
        {
            //生成活动编号
            entity.Id = EntityBiz<GiftTicketActivityMBiz,GiftTicketActivityM>.Proxy.GetGiftTicketActivityId("1");
            // Sets the defaults for a new activity. The template has bracketed placeholders and
            // SendObject "0" targets groups, as in OnLoadEntity. The activity runs for one month
            // from now with one ticket per send. Validity flag "0" becomes a fixed wide date range
            // in OnSaveEntity.
            entity.MessageTemplate = "尊敬的会员，恭喜您获得[公司名称][门店名称][活动名称]，赠券[赠券张数]张，券号为[券号]，有效期为[有效期]，适用门店为[适用门店]。详情到店了解或咨询店面电话[店面电话]";            
            entity.SendObject = "0";
            entity.ActivityBeginDate = DateTime.Now;
            entity.ActivityEndDate = DateTime.Now.AddMonths(1);
            entity.EachSendCount = 1;
            entity.GiftValidPeriodFlag = "0";
        }

        protected override void OnLoadEntity(GiftTicketActivityM entity)
        {   
            //加载实体内容
            if (entity.SendObject == "0")
            {
                // SendGroup is stored ';'-terminated by OnSaveEntity, so trimming ';' before
                // splitting avoids an empty id: "g1;g2;" gives ["g1","g2"].
                if (!string.IsNullOrEmpty(entity.SendGroup))
                {
                    entity.SendGroupName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("VipGroup", "Name", entity.SendGroup.Trim(';').Split(';'));                    
                }
            }
            else if (entity.SendObject == "1")
            {
                if (!string.IsNullOrEmpty(entity.SendVip))
                {
                    entity.SendVipName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("Vip", "Name", entity.SendVip.Trim(';').Split(';'));                    
                }
            }
        }
        protected override object OnLoadPage(GiftTicketActivityM entity)
        {
            // Passes the IsUsed result for this activity id to the page alongside the entity.
            return new { IsUsed = EntityBiz<GiftTicketActivityMBiz, GiftTicketActivityM>.Proxy.IsUsed(entity.Id) };
        }

        //新增或修改页面保存之前                    
        protected override void OnSaveEntity(GiftTicketActivityM entity)
        {
            // New entities get a fresh id here even though OnNewEntity already assigned one, so
            // the id shown while editing can change on save.
            if (entity.IsNewEntity) {
                entity.Id = EntityBiz<GiftTicketActivityMBiz, GiftTicketActivityM>.Proxy.GetGiftTicketActivityId("1");
            }
            entity.ActivityType = "1";
            entity.ActivityStatus = "0";

            // Flag "0" gives the fixed range 2000-01-01 to 2050-12-31. Flag "2" counts from today:
            // GiftBeginValidDays 1 and GiftValidDays 30 give a begin date of today and an end date
            // of today+29. Any other flag keeps the submitted dates.
            if (entity.GiftValidPeriodFlag == "0") {                
                entity.GiftBeginDate = "2000-01-01".VarToDate();
                entity.GiftEndDate = "2050-12-31".VarToDate();
            }
            else if (entity.GiftValidPeriodFlag == "2") {
                entity.GiftBeginDate = DateTime.Now.Date.AddDays(entity.GiftBeginValidDays - 1);
                entity.GiftEndDate   = DateTime.Now.Date.AddDays(entity.GiftBeginValidDays + entity.GiftValidDays - 2); //结束日期当天礼券会失效
            }
            
            // Operator, operation time and branch are overwritten from the session on every save,
            // new or edited.
            entity.OperId = Sess.User.ID;
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OperBranchId;
             
            // Normalises each list to exactly one trailing ';': "v1;v2;;" becomes "v1;v2;" and
            // "v1" becomes "v1;".
            if (!string.IsNullOrEmpty(entity.SendGroup))
            {
                entity.SendGroup = entity.SendGroup.TrimEnd(';') + ";";
            }
            if (!string.IsNullOrEmpty(entity.SendVip))
            {
                entity.SendVip = entity.SendVip.TrimEnd(';') + ";";
            }
        }

        //保存前，可做验证
        protected override ObjResult OnValidate(GiftTicketActivityM entity)
        {
            // Status 0 with a Msg rejects the save. Each check returns at the first failure.
            var result = new ObjResult { Status = 0 };

            //判断活动名称是否已存在
            if ((entity.IsNewEntity) && (EntityBiz<GiftTicketActivityMBiz, GiftTicketActivityM>.Proxy.IsExistName(entity.Name)))
            {
                result.Msg = "该活动名称已存在。";
                return result;
            }
            //判断活动结束日期不能小于当前日期
            if (entity.ActivityEndDate.VarToDate() < DateTime.Now.Date)
            {
                result.Msg = "活动结束日期应不小于当前日期。";
                return result;
            }

            // SendWay "0" or "2" involves SMS. Sms_AllowSend_Flag "0" blocks as not enabled and
            // "2" blocks as low balance, while any other value passes. "0" is passed as the
            // default argument when reading the setting.
            if ((entity.SendWay == "0") || (entity.SendWay == "2")) { //短信和微信同时发
                string sms_allow_flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Sms_AllowSend_Flag", "").Value.VarToStr("0");
                if (sms_allow_flag == "0") {
                    result.Msg = "未开通短信服务，不能发送短信。";
                    return result; 
                }
                else if (sms_allow_flag == "2") {
                    result.Msg = "短信余额不足，不能发送短信。";
                    return result; 
                }
            }

            //检查SQL Server代理服务是否开启
            try {
                // This check never blocks. A message is set when the result is empty or the call
                // throws, but Status is still set to 1 below, so the save proceeds and carries the
                // message.
                if (EntityBiz<IntegralResetPlanBiz, IntegralResetPlan>.Proxy.IsOpenService().ToString().Length < 1) {
                    result.Msg = "请打开服务器数据库SQL Server代理服务,否则无法自动发放礼券。";
                }
            }
            catch {
                result.Msg = "请打开服务器数据库SQL Server代理服务,否则无法自动发放礼券。";
            }
            result.Status = 1;

            return result;
        }

        protected override object OnGetDataById(dynamic queryParam, object param)
        {            
            var result = new ObjResult();

            string vidIds = queryParam.Id;
            // An empty Id returns only a message with null data, and Status keeps the ObjResult
            // default.
            if (string.IsNullOrEmpty(vidIds))
            {
                result.Msg = "输入信息不能为空";
                result.Data = null;
                return result;
            }
            // Id is ';'-separated. More than one part matches members by id with IN, and a single
            // part matches either id or mobile. "1001;" splits into two parts and so takes the IN
            // branch. Only members with Status '2' are returned.
            string[] vidArr = vidIds.Split(';');

            string strParam = @" 1=1 and a.Status='2' ";
            if (vidArr.Length > 1)
            {
                strParam += " and a.Id in ('" + string.Join("','", vidArr.Select(v => v.Replace("'", "''"))) + "')";
            }
            else {
                strParam += " and (a.id='" + vidIds.Replace("'", "''") + "' or a.Mobile='" + vidIds.Replace("'", "''") + "')";
            }

            EntityParams ep = new ZalvoRa.Core.EntityParams();
            ep.SqlFilter = strParam;
            List<VipM> vips = EntityBiz<VipMBiz, VipM>.Proxy.ListByParams(ep);       
            
            result.Data = vips;
            return result;
        }

        [HttpGet]
        public ObjResult StopSendTicket(string id )
        {
            var result = new ObjResult { Status = 0 };             
            try
            {
               
                // Status 1 means the call completed, and Msg "1" or "0" reports StopActivity's
                // boolean. On an exception Status stays 0 and Msg holds the exception message.
                string status = EntityBiz<GiftTicketActivityMBiz, GiftTicketActivityM>.Proxy.StopActivity(id)?"1":"0";
                result.Status = 1; result.Msg = status; 
            }
            catch (Exception ex)
            {
                result.Msg = ex.Message;
            }
            return result;
        }

    }
}
