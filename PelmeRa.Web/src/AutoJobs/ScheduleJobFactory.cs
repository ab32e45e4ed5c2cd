/*
 * Registers Quartz jobs and defines three of them: one that posts coupon entries to a configured
 * shop endpoint, and two that poll a transfer-query service for ledger settlement rows.
 * ScheduleJobFactory builds job and trigger pairs; the methods that use its shared sched field
 * call ResumeAll before Start, while the others take a scheduler from a new StdSchedulerFactory.
 * TicketsBarToWXJob loads pending activities, resolves the customer id and address, posts the
 * entries as JSON in batches of at most 80, and passes a batch to UpdateSendWxStatus only when the
 * reply code is "0000". The two ledger jobs load settles through a SQL filter, sign and post one
 * query per settle, write the returned state onto it, then save it and its records.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Quartz;
using Quartz.Impl;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Promotion;
using PelmeRa.Model.Account;
using PelmeRa.Model.EvtatixLedger;
using ZalvoRa.Core;
using System.Threading;
using System.Net.Http.Formatting;
using System.Configuration;
using PelmeRa.Web.ScheduleJob;
using PelmeRa.Bll.Promotion;
using PelmeRa.Bll.Account;

namespace PelmeRa.Web.AutoJobs
{
    /// <summary>
    /// CreateRechargeStagingLimitJob, CreateTicketsJob and RemoveJob work on the sched field, which
    /// is obtained when an instance is built; the other Create methods each ask a new factory for a
    /// scheduler.
    /// </summary>
    public class ScheduleJobFactory
    {
        /// <summary>
        /// Loaded once, when the factory is constructed; RemoveJob writes to this same object, so a
        /// change made to the stored setting after construction is not seen here.
        /// </summary>
        private PelmeRa.Model.SysSetting s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKeyS("CreateScheduleJob_Type");

        /// <summary>
        /// RechargeStagingLimitJob
        /// </summary>
        public void CreateRechargeStagingLimitJob()
        {
            //线上环境 每隔两分钟执行一次
            string _jobIndex = "TicketsJobRechargeStagingLimit";
            // The job and the trigger share this value as their group name, so the job's key is
            // (_jobIndex, _jobName).
            string _jobName = "MyTicketsJobRechargeStagingLimit";
            string _triggerName = "TicketsTriggerRechargeStagingLimit";

            IJobDetail job = JobBuilder.Create<RechargeStagingLimitJob>().WithIdentity(_jobIndex, _jobName).Build();
            // Quartz cron fields are seconds, minutes, hours, day of month, month, day of week:
            // this fires at second 0 of every second minute, for example 10:00:00, 10:02:00 and
            // 10:04:00.
            ITrigger trigger = TriggerBuilder.Create().WithIdentity(_triggerName, _jobName).WithSchedule(CronScheduleBuilder.CronSchedule("0 */2 * * * ?")).Build();
            // Register first, then resume anything paused in this scheduler, then start it; Start
            // on a scheduler that is already running has no further effect.
            sched.ScheduleJob(job, trigger);
            sched.ResumeAll();
            sched.Start();
        }

        /// <summary>
        /// 定时器
        /// </summary>
        /// <param name="jobIndex">定时器job的名称</param>
        /// <param name="hour">定时器执行的点</param>
        /// <param name="minute">定时器执行的分钟</param>
        public void CreateTicketsJob(string jobIndex, int hour, int minute)
        {
            // Every key is derived from jobIndex, for example "A" gives job "TicketsJobA" in group
            // "MyTicketsJobA" and trigger "TicketsTriggerA"; calling again with the same jobIndex
            // reuses a key the scheduler already holds, and Quartz rejects it.
            string _jobIndex = "TicketsJob" + jobIndex;
            string _jobName = "MyTicketsJob" + jobIndex;
            string _triggerName = "TicketsTrigger" + jobIndex;

            IJobDetail job = JobBuilder.Create<TicketsBarToWXJob>().WithIdentity(_jobIndex, _jobName).Build();
            // Fires once a day at hour:minute in the server's local time; hour must be 0 to 23 and
            // minute 0 to 59, or Quartz refuses the schedule when it is built.
            ITrigger trigger = TriggerBuilder.Create().WithIdentity(_triggerName, _jobName)
                .WithSchedule(CronScheduleBuilder.DailyAtHourAndMinute(hour, minute)).Build();
            sched.ScheduleJob(job, trigger);
            sched.ResumeAll();
            sched.Start();
        }

        /// <summary>
        /// 开启删除升级包定时器
        /// </summary>
        public void CreateDelUpgradePackJob()
        {
            //创建job实例
            var scheduler = new StdSchedulerFactory().GetScheduler();
            // Fixed keys in the "Default" group, so a second call tries to register a job key that
            // already exists.
            IJobDetail job = JobBuilder.Create<DelUpgradePackJob>()
                .WithIdentity("DelUpgradePackJob", "Default")
                .Build();

            ITrigger trigger = TriggerBuilder.Create()
                .WithIdentity("DelUpgradePackTrigger", "Default")
                .WithCronSchedule("0 0 1 * * ?")
                .Build();

            // Unlike the methods that use sched, these methods do not call ResumeAll before
            // starting.
            scheduler.ScheduleJob(job, trigger);
            scheduler.Start();
        }

        /// <summary>
        /// 享钱账本查询定时器
        /// </summary>
        public void CreateEvtatixLedgerQueryJob()
        {

            //创建job实例
            var scheduler = new StdSchedulerFactory().GetScheduler();
            IJobDetail job = JobBuilder.Create<EvtatixLedgerQueryJob>()
                .WithIdentity("EvtatixLedgerQueryJob", "Default")
                .Build();

            ITrigger trigger = TriggerBuilder.Create()
                .WithIdentity("EvtatixLedgerQueryTrigger", "Default")
                .WithCronSchedule("0 0 0/4 * * ?")
                .Build();

            scheduler.ScheduleJob(job, trigger);
            scheduler.Start();
        }

        /// <summary>
        /// 转账失败需要幂等查询的享钱账本查询定时器
        /// </summary>
        public void CreateEvtatixLedgerErrorQueryJob()
        {
            //创建job实例
            var scheduler = new StdSchedulerFactory().GetScheduler();
            IJobDetail job = JobBuilder.Create<EvtatixLedgerErrorQueryJob>()
                .WithIdentity("EvtatixLedgerErrorQueryJob", "Default")
                .Build();

            ITrigger trigger = TriggerBuilder.Create()
                .WithIdentity("EvtatixLedgerQueryErrorTrigger", "Default")
                .WithCronSchedule("0 0/4 * * * ?")
                .Build();

            scheduler.ScheduleJob(job, trigger);
            scheduler.Start();

        }

        /// <summary>
        /// Nothing is scheduled here: CashAppJob.GetCashApp runs once, at once, on the calling
        /// thread.
        /// </summary>
        public void CreateGetCashAppJob()
        {
            try
            {
                CashAppJob _job = new CashAppJob();
                _job.GetCashApp();
            }
            catch (Exception ex)
            {
                // Any failure is logged and not rethrown, so the caller carries on.
                LogConfig.LogHelper.SetErrorLogAsync(ex, 0);
            }
        }

        /// <summary>
        /// 删除自动扣款的定时器
        /// </summary>
        public void RemoveJob()
        {
            // Removes the job with key ("CloudsJob", "MyJob") together with its triggers; if no
            // such job exists, Quartz returns false and the code goes on to update the setting
            // anyway.
            sched.DeleteJob(JobKey.Create("CloudsJob", "MyJob"));
            if (s != null)
            {
                // Writes "2" to the CreateScheduleJob_Type setting loaded at construction; when
                // that row was not found, nothing is saved.
                s.Value = "2";
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(s);
            }
        }

        /// <summary>
        /// Static fields are initialised before instance fields, so schedf already exists when
        /// sched below is assigned for each new instance.
        /// </summary>
        private static ISchedulerFactory schedf = new StdSchedulerFactory();
        private IScheduler sched = schedf.GetScheduler();
    }

    /// <summary>
    /// 定制优惠券上传微信到卖场
    /// </summary>
    public class TicketsBarToWXJob : IJob
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="context"></param>
        public void Execute(IJobExecutionContext context)
        {
            // Returning here, before any configuration is read, means an empty run logs nothing.
            List<GiftTicketActivityM> data = EntityBiz<GiftTicketActivityMBiz, GiftTicketActivityM>.Proxy.GetSendToWxList();
            if (data == null || data.Count < 1)
            {
                return;
            }
            #region 获取参数
            string custId = string.Empty;
            //获取微商城接口地址
            String address = ConfigurationManager.AppSettings["O2OToshopAddApi"];
            PelmeRa.Model.SysSetting s;
            //优先获取：微商城（对接客户ID设置）
            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("online_custId", "");
            // The online_custId setting wins when it has any non-blank value; kmmicro_custid is
            // read only otherwise, and either value is trimmed.
            if (s != null && !string.IsNullOrWhiteSpace(s.Value))
            {
                //获取微商城客户Id
                custId = BaseUtil.VarToStr(s.Value, "").Trim();
            }
            else
            {
                //获取微商城客户Id
                s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("kmmicro_custid", "");
                if (s != null && !string.IsNullOrWhiteSpace(s.Value))
                {
                    //获取微商城客户Id
                    custId = BaseUtil.VarToStr(s.Value, "").Trim();
                }
            }
            // The customer id is checked before the address, so when both are missing only the
            // customer-id error is logged.
            if (string.IsNullOrEmpty(custId))
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("会员发劵上传数据异常：获取微商城客户Id为空"), 0);
                return;
            }
            if (string.IsNullOrEmpty(address))
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("会员发劵上传数据异常：获取微商城接口地址为空"), 0);
                return;
            }
            #endregion
            #region 发送到微商城 

            //发送到微商城
            foreach (GiftTicketActivityM activity in data)
            {
                // Activities with a null or empty detail list are skipped without a log entry.
                if (activity.Detail != null && activity.Detail.Count >= 1)
                {
                    //上传数量大于80，分批传。
                    if (activity.Detail.Count > 80)
                    {
                        // addedCount counts every entry seen, across batches, so it reaches
                        // Detail.Count exactly on the last entry and forces the final partial
                        // batch out.
                        int addedCount = 0;
                        List<GiftTicketActivityEntryM> tempList = new List<GiftTicketActivityEntryM>();
                        foreach (GiftTicketActivityEntryM tempItem in activity.Detail)
                        {
                            tempList.Add(tempItem);
                            //判断数量小于输量
                            addedCount++;
                            // The count check flushes every full batch of 80, and addedCount == Count
                            // flushes the remainder. For 170 entries that gives batches of 80, 80
                            // and 10, each sent and marked on its own.
                            if (tempList.Count >= 80 || addedCount == activity.Detail.Count)
                            {
                                //上传与更新
                                SendAndUpdate(activity, tempList, address, custId);
                                // A new list is started rather than clearing the old one, so the
                                // list just passed to SendAndUpdate is left as it was.
                                tempList = new List<GiftTicketActivityEntryM>();
                            }
                        }
                    }
                    else
                    {
                        //上传与更新
                        SendAndUpdate(activity, activity.Detail, address, custId);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// 上传与更新
        /// </summary>
        public void SendAndUpdate(GiftTicketActivityM item, List<GiftTicketActivityEntryM> updateDetail, string address, string custId)
        {
            // Starts as false, so an exception in SendToWX leaves the entries unmarked and only
            // logs the error.
            bool sendResult = false;
            try
            {
                //上传
                sendResult = SendToWX(item, updateDetail, address, custId);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex, 0);
            }
            // Kept in its own try so that a failure while updating status is logged apart from a
            // send failure; UpdateSendWxStatus gets exactly the entries that were posted.
            try
            {
                //上传成功更新发劵状态
                if (sendResult)
                {
                    EntityBiz<GiftTicketActivityMBiz, GiftTicketActivityM>.Proxy.UpdateSendWxStatus(updateDetail);
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex, 0);
            }
        }

        #region 发送到微商城

        /// <summary>
        /// 发送到微商城
        /// </summary>
        public bool SendToWX(GiftTicketActivityM entity, List<GiftTicketActivityEntryM> detail, string address, string custId)
        {
            // A null activity or an empty batch posts nothing and counts as not sent.
            if (entity == null || detail == null || detail.Count < 1)
            {
                return false;
            }
            //地址
            string url = address + "/api/Mall/WebShop/SendMessage";
            SendWxTicket sendWxTicket = new SendWxTicket();
            sendWxTicket.CustId = custId;
            // The activity Id travels as SheetNo; each entry's own GiftTicketId becomes its
            // TicketNo.
            sendWxTicket.SheetNo = entity.Id;
            sendWxTicket.MarketName = entity.Name;
            sendWxTicket.BeginDate = entity.ActivityBeginDate.ToString();
            sendWxTicket.EndDate = entity.ActivityEndDate.ToString();
            sendWxTicket.TicketList = new List<SendWxTicketDeatil>();

            foreach (var it in detail)
            {
                // One item per entry, always with Quantity "1"; the ticket name comes from the
                // activity, so every item in a batch carries the same name.
                sendWxTicket.TicketList.Add(new SendWxTicketDeatil()
                {
                    TicketNo = it.GiftTicketId,
                    BeginDate = it.GiftBeginDate.ToString(),
                    EndDate = it.GiftEndDate.ToString(),
                    Quantity = "1",
                    TicketName = entity.GiftTicketClsName,
                    OpenId = it.OpenId,
                    Describe = it.Describe
                });
            }
            // Replaces the object the constructor already created, then fills in the two template
            // texts.
            sendWxTicket.TemplateData = new SendWxTemplateData();
            sendWxTicket.TemplateData.first = "恭喜获得一张优惠券";
            sendWxTicket.TemplateData.remark = "感谢您对我们的支持";
            // Json.NET writes the property names as declared, for example "CustId", "TicketList"
            // and the lower-case "first" and "remark".
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(sendWxTicket);
            ReturnMsg msg = GetUrlPost(url, json);
            // GetUrlPost returns a ReturnMsg with a null code after a non-200 status or an
            // exception; Equals on that null throws, and SendAndUpdate catches it, so those
            // entries stay unmarked.
            if (msg.code.Equals("0000"))
            {
                return true;
            }
            else
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("会员发劵上传数据异常：会员发劵上传数据异常: " + msg.code), 0);
                return false;
            }
        }

        /// <summary>
        /// 以POST方式提交JSON数据
        /// </summary>
        /// <param name="Url">接口地址</param>
        /// <param name="param">JSON数据</param>
        public ReturnMsg GetUrlPost(string Url, string param)
        {
            try
            {
                // Used only to decode the response body; the request body is encoded with
                // Encoding.UTF8 on the next line.
                Encoding encoding = Encoding.GetEncoding("UTF-8");
                byte[] bytes = Encoding.UTF8.GetBytes(param);
                // Tab characters are removed from the URL before the request is created.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url.Replace("\t", ""));
                request.Method = "POST";
                // The timeout is 25000 ms, that is 25 seconds; Proxy null sends the request
                // directly, without any system proxy.
                request.Timeout = 25000;
                request.Proxy = null;
                // Must be set before GetRequestStream; it counts UTF-8 bytes, not characters, so
                // two Chinese characters count as 6.
                request.ContentLength = bytes.Length;
                request.ContentType = "application/json";
                HttpWebResponse response;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                // HttpWebRequest throws WebException for 4xx and 5xx replies, so those end up in
                // the catch block below, not in the non-OK branch.
                response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string result = new StreamReader(response.GetResponseStream(), encoding).ReadToEnd();
                    // Fields missing from the reply stay null in the returned object.
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<ReturnMsg>(result);
                }
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("会员发劵上传微信失败"), 0);
                // An empty ReturnMsg: every field, code included, is null.
                return new ReturnMsg();
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex, 0);
                // On any exception the result carries data "false" and the exception message in
                // errmsg, while code stays null.
                return new ReturnMsg() { data = "false", errmsg = ex.Message };
            }
        }

        /// <summary>
        /// 信息返回
        /// </summary>
        [Serializable]
        public class ReturnMsg
        {
            /// <summary>
            /// 返回数据
            /// </summary>
            public string data;

            /// <summary>
            /// Public fields are mapped to JSON keys by name; when deserialising, Json.NET also
            /// matches keys that differ only in case.
            /// </summary>
            public string extInfo;
            /// <summary>
            /// 返回码：0000为成功
            /// </summary>
            public string code;
            /// <summary>
            /// 消息描述
            /// </summary>
            public string msg;

            public string errmsg;
            
            public string IsOk;
        }

        /// <summary>
        /// 发送优惠券
        /// </summary>  
        [Serializable]
        public class SendWxTicket
        {
            /// <summary>
            /// TicketList and TemplateData are therefore never null on a new instance, even before
            /// SendToWX assigns them.
            /// </summary>
            public SendWxTicket()
            {
                TicketList = new List<SendWxTicketDeatil>();
                TemplateData = new SendWxTemplateData();
            }

            /// <summary>
            /// 客户Id
            /// </summary>
            public string CustId { get; set; }
            /// <summary>
            /// 活动单号
            /// </summary>
            public string SheetNo { get; set; }
            /// <summary>
            /// 活动名称
            /// </summary>
            public string MarketName { get; set; }
            /// <summary>
            /// 活动开始时间
            /// </summary>
            public string BeginDate { get; set; }
            /// <summary>
            /// 活动结束时间
            /// </summary>
            public string EndDate { get; set; }
            /// <summary>
            /// 优惠券详情
            /// </summary>
            public List<SendWxTicketDeatil> TicketList { get; set; }

            /// <summary>
            /// 模板消息
            /// </summary>
            public SendWxTemplateData TemplateData { get; set; }
        }

        /// <summary>
        /// 发送优惠券详情
        /// </summary>  
        [Serializable]
        public class SendWxTicketDeatil
        {
            /// <summary>
            /// 优惠券Id
            /// </summary>
            public string TicketNo { get; set; }
            /// <summary>
            /// 优惠券开始时间
            /// </summary>
            public string BeginDate { get; set; }
            /// <summary>
            /// 优惠券结束时间
            /// </summary>
            public string EndDate { get; set; }
            /// <summary>
            /// 数量（默认为1）
            /// </summary>
            public string Quantity { get; set; }
            /// <summary>
            /// 优惠券名称
            /// </summary>
            public string TicketName { get; set; }
            /// <summary>
            /// 会员ID
            /// </summary>
            public string OpenId
            {
                // Filled from the entry's OpenId, one value per ticket item.
                get;
                set;
            }

            /// <summary>
            /// 描述
            /// </summary>
            public string Describe
            {
                get;
                set;
            }
        }

        /// <summary>
        /// 发送模板消息
        /// </summary>  
        [Serializable]
        public class SendWxTemplateData
        {
            /// <summary>
            /// These lower-case names are written to the JSON exactly as declared.
            /// </summary>
            public string first { get; set; }
            public string remark { get; set; }
        }
        #endregion
    }

    /// <summary>
    /// 享钱账本转账4分钟一次转账失败的查询Job
    /// </summary>
    [DisallowConcurrentExecution]
    public class EvtatixLedgerErrorQueryJob : IJob
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="context"></param>
        public void Execute(IJobExecutionContext context)
        {
            //查询所有转账失败的账本处理记录
            var paramsEntity = new EntityParams();
            // Picks settles with LedgerStatus '4' and a non-empty EvtatixFlowId; ISNULL makes a
            // NULL flow id count as empty, so such rows are left out.
            paramsEntity.SqlFilter = " a.LedgerStatus = '4' and  isnull(a.EvtatixFlowId,'') <> '' ";
            var settles = EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>.Proxy.ListByParams(paramsEntity);
            if (settles == null || !settles.Any())
            {
                LogConfig.LogHelper.SetInfoLogAsync("不存在需要查询的分账结算单");
                return;
            }
            // partner_id and EvtatixInterface come from appSettings and the three
            // Account_Evtatix_* values from stored settings; if any one is blank, the whole run
            // stops before a single settle is queried.
            var parterId = System.Configuration.ConfigurationManager.AppSettings["partner_id"];
            if (string.IsNullOrWhiteSpace(parterId))
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("没有配置业务合作方产品Id,请确认。"));
                return;
            }
            var evtatixApi = System.Configuration.ConfigurationManager.AppSettings["EvtatixInterface"];
            if (string.IsNullOrWhiteSpace(evtatixApi))
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("没有配置享钱转账接口调用地址,请确认。"));
                return;
            }
            //获取享钱商户ID
            var ssAccount_Evtatix_ShopId = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Account_Evtatix_ShopId").Value;
            // Whitespace-only values count as unset, just like empty ones.
            if (string.IsNullOrWhiteSpace(ssAccount_Evtatix_ShopId))
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("结算设置中未配置享钱商户ID，不允许发起分账。。"));
                return;
            }

            //获取享钱分店编码
            var ssAccount_Evtatix_CustBranchId = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Account_Evtatix_CustBranchId").Value;
            if (string.IsNullOrWhiteSpace(ssAccount_Evtatix_CustBranchId))
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("结算设置中未配置享钱分店编码，不允许发起分账。。"));
                return;
            }
            //获取享钱密钥
            var ssAccount_Evtatix_CustKey = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Account_Evtatix_CustKey").Value;
            if (string.IsNullOrWhiteSpace(ssAccount_Evtatix_CustKey))
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("结算设置中未配置享钱密钥，不允许发起分账。。"));
                return;
            }
            // Each settle has its own try, so one failure is logged and the loop goes on to the
            // next.
            foreach (var settle in settles)
            {
                try
                {
                    // TransferQuery only changes the settle in memory; Update persists it and
                    // UpdateStatus then passes the new state to the linked records. If
                    // TransferQuery throws, neither save runs; if UpdateStatus throws, the settle
                    // is already saved but its records are not.
                    this.TransferQuery(settle, ssAccount_Evtatix_CustBranchId, ssAccount_Evtatix_ShopId, ssAccount_Evtatix_CustKey, parterId, evtatixApi);
                    EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>.Proxy.Update(settle);
                    //把享钱账本结算单关联的交易记录一起更新状态
                    EntityBiz<EvtatixLedgerSettleRecordBiz, EvtatixLedgerSettleRecord>.Proxy.UpdateStatus(settle);
                }
                catch (Exception ex)
                {
                    LogConfig.LogHelper.SetErrorLogAsync(ex);
                }
            }
        }

        /// <summary>
        /// 转账查询
        /// </summary>
        /// <param name="settle"></param>
        /// <param name="ssAccount_Evtatix_CustBranchId"></param>
        /// <param name="ssAccount_Evtatix_ShopId"></param>
        /// <param name="ssAccount_Evtatix_CustKey"></param>
        /// <param name="partner_id"></param>
        /// <param name="evtatixApi"></param>
        private void TransferQuery(EvtatixLedgerSettle settle, string ssAccount_Evtatix_CustBranchId, string ssAccount_Evtatix_ShopId, string ssAccount_Evtatix_CustKey, string partner_id, string evtatixApi)
        {
            //唯一随机字符串（防重标记）
            var ticket = Guid.NewGuid().ToString().Replace("-", "");
            //商户请求时间 yyyyMMddHHmmss
            var timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            //准备待签名的字符串
            var mch_code = BaseUtil.VarToStr(ssAccount_Evtatix_CustBranchId);
            var shop_id = BaseUtil.VarToStr(ssAccount_Evtatix_ShopId);
            // The signature covers these values while the request sends reqData.body below, so any
            // field that is added or changed must be changed in both places with the same value.
            var queryData = new Dictionary<string, string>()
            {
                {"partner_id",partner_id},
                {"apply_id","" },
                {"out_trade_no","" },
                {"out_biz_trade_no",settle.Id },
                {"shop_id",shop_id },
            };
            // Sorted keys: apply_id, out_biz_trade_no, out_trade_no, partner_id, shop_id. For a
            // settle Id "S1" this produces
            // body={"apply_id":"","out_biz_trade_no":"S1","out_trade_no":"","partner_id":"..","shop_id":".."}.
            var bodyKeys = queryData.Keys.OrderBy(s => s);
            var strBody = "";
            foreach (var key in bodyKeys)
            {
                strBody += $"\"{key}\":\"{queryData[key]}\",";

            }

            // Only the trailing comma is removed; the loop never puts one at the start.
            strBody = strBody.Trim(',');
            strBody = "body={" + strBody + "}";
            var xData = new Dictionary<string, string>()
            {
                 {"ticket",ticket},
                {"version", "2.0"},
                {"service", "wallet.transfer.query"},
                {"charset", "UTF-8"},
                {"sign_type", "MD5"},
                {"timestamp", timestamp },
                { "mch_code", mch_code },
            };
            var xKeys = xData.Keys.OrderBy(s => s);
            var strParams = "";
            foreach (var xKey in xKeys)
            {
                strParams += $"{xKey}={xData[xKey]}&";
            }

            // Sorted, this becomes
            // charset=UTF-8&mch_code=..&service=wallet.transfer.query&sign_type=MD5&ticket=..&timestamp=..&version=2.0,
            // with the trailing & trimmed.
            strParams = strParams.Trim('&');
            //所有请求参数签名
            string evtatixSingnKey = EvtatixCommon.EnMD5($"{strBody}&{strParams}&key={ssAccount_Evtatix_CustKey}").ToUpper();

            var reqData = new EvtatixLedgerSetInfo()
            {
                ticket = ticket,
                service = "wallet.transfer.query",
                timestamp = timestamp,
                mch_code = mch_code,
                sign = evtatixSingnKey,
                body = new EvtatixLedgerTransferQueryBody()
                {
                    partner_id = partner_id,
                    apply_id = "",
                    out_trade_no = "",
                    out_biz_trade_no = settle.Id,
                    shop_id = shop_id,
                }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(reqData);
            string errMsg;
            // errMsg is read only when no result object comes back.
            var result = EvtatixCommon.GetEvtatixLegerQueryPost(evtatixApi, json, out errMsg);
            // The null check comes first and the empty result_code check comes before Equals, so
            // neither dereference can fail. Any one of these conditions sets the settle to "3" and
            // records the message.
            if (result == null
                || string.IsNullOrEmpty(result.result_code)
                || result.status == 1
                || result.result_code.Equals("1")
                || result.body == null
                || result.body.status == "0")
            {
                settle.LedgerStatus = "3";
                settle.LedgerStatusDescription = "转账查询失败：" + (result == null ? errMsg : result.message);
                return;
            }
            // Reached only when body.status is not "0": "1" stays "1" and any other value, for
            // example "5", gives "2".
            settle.LedgerStatus = result.body.status == "1" ? "1" : "2";
            settle.LedgerStatusDescription = "";
        }
    }

    /// <summary>
    /// 每4小时的查询定时器，查询状态为1的分账单
    /// </summary>
    [DisallowConcurrentExecution]
    public class EvtatixLedgerQueryJob : IJob
    {
        public void Execute(IJobExecutionContext context)
        {
            //查询所有状态为1的账本处理记录
            var paramsEntity = new EntityParams();
            // Picks settles with LedgerStatus '1', both flow ids non-empty, and at least one
            // EvtatixLedgerSettleRecord whose SheetId is the settle Id and whose confirm_status is
            // 1.
            paramsEntity.SqlFilter = " a.LedgerStatus = '1' and isnull(a.EvtatixFlowId,'') <> '' and isnull(a.PartnerFlowId,'') <> ''  and exists(select 1 from EvtatixLedgerSettleRecord xr where xr.SheetId = a.Id and xr.confirm_status = 1 and xr.confirm_status <> 2)  ";
            var settles = EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>.Proxy.ListByParams(paramsEntity);
            if (settles == null || !settles.Any())
            {
                LogConfig.LogHelper.SetInfoLogAsync("不存在需要查询的分账结算单");
                return;
            }
            // The same configuration checks as EvtatixLedgerErrorQueryJob, in the same order; one
            // blank value ends the whole run.
            var parterId = System.Configuration.ConfigurationManager.AppSettings["partner_id"];
            if (string.IsNullOrWhiteSpace(parterId))
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("没有配置业务合作方产品Id,请确认。"));
                return;
            }
            var evtatixApi = System.Configuration.ConfigurationManager.AppSettings["EvtatixInterface"];
            if (string.IsNullOrWhiteSpace(evtatixApi))
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("没有配置享钱转账接口调用地址,请确认。"));
                return;
            }
            //获取享钱商户ID
            var ssAccount_Evtatix_ShopId = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Account_Evtatix_ShopId").Value;
            if (string.IsNullOrWhiteSpace(ssAccount_Evtatix_ShopId))
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("结算设置中未配置享钱商户ID，不允许发起分账。。"));
                return;
            }

            //获取享钱分店编码
            var ssAccount_Evtatix_CustBranchId = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Account_Evtatix_CustBranchId").Value;
            if (string.IsNullOrWhiteSpace(ssAccount_Evtatix_CustBranchId))
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("结算设置中未配置享钱分店编码，不允许发起分账。。"));
                return;
            }
            //获取享钱密钥
            var ssAccount_Evtatix_CustKey = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Account_Evtatix_CustKey").Value;
            if (string.IsNullOrWhiteSpace(ssAccount_Evtatix_CustKey))
            {
                LogConfig.LogHelper.SetErrorLogAsync(new Exception("结算设置中未配置享钱密钥，不允许发起分账。。"));
                return;
            }
            // Each settle is queried, saved and passed to UpdateStatus inside its own try, so one
            // failing settle does not stop the rest.
            foreach (var settle in settles)
            {
                try
                {
                    this.TransferQuery(settle, ssAccount_Evtatix_CustBranchId, ssAccount_Evtatix_ShopId, ssAccount_Evtatix_CustKey, parterId, evtatixApi);
                    EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>.Proxy.Update(settle);
                    //把享钱账本结算单关联的交易记录一起更新状态
                    EntityBiz<EvtatixLedgerSettleRecordBiz, EvtatixLedgerSettleRecord>.Proxy.UpdateStatus(settle);
                }
                catch (Exception ex)
                {
                    LogConfig.LogHelper.SetErrorLogAsync(ex);
                }
            }
        }

        /// <summary>
        /// 转账查询
        /// </summary>
        /// <param name="settle"></param>
        /// <param name="ssAccount_Evtatix_CustBranchId"></param>
        /// <param name="ssAccount_Evtatix_ShopId"></param>
        /// <param name="ssAccount_Evtatix_CustKey"></param>
        /// <param name="partner_id"></param>
        /// <param name="evtatixApi"></param>
        private void TransferQuery(EvtatixLedgerSettle settle, string ssAccount_Evtatix_CustBranchId, string ssAccount_Evtatix_ShopId, string ssAccount_Evtatix_CustKey, string partner_id, string evtatixApi)
        {
            //唯一随机字符串（防重标记）
            var ticket = Guid.NewGuid().ToString().Replace("-", "");
            //商户请求时间 yyyyMMddHHmmss
            var timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            //准备待签名的字符串
            var mch_code = BaseUtil.VarToStr(ssAccount_Evtatix_CustBranchId);
            var shop_id = BaseUtil.VarToStr(ssAccount_Evtatix_ShopId);
            // This TransferQuery matches the one in EvtatixLedgerErrorQueryJob line for line, so a
            // change to the signing or the request must be made in both.
            var queryData = new Dictionary<string, string>()
            {
                {"partner_id",partner_id},
                {"apply_id","" },
                {"out_trade_no","" },
                {"out_biz_trade_no",settle.Id },
                {"shop_id",shop_id },
            };
            var bodyKeys = queryData.Keys.OrderBy(s => s);
            var strBody = "";
            foreach (var key in bodyKeys)
            {
                strBody += $"\"{key}\":\"{queryData[key]}\",";

            }

            strBody = strBody.Trim(',');
            strBody = "body={" + strBody + "}";
            var xData = new Dictionary<string, string>()
            {
                 {"ticket",ticket},
                {"version", "2.0"},
                {"service", "wallet.transfer.query"},
                {"charset", "UTF-8"},
                {"sign_type", "MD5"},
                {"timestamp", timestamp },
                { "mch_code", mch_code },
            };
            var xKeys = xData.Keys.OrderBy(s => s);
            var strParams = "";
            foreach (var xKey in xKeys)
            {
                strParams += $"{xKey}={xData[xKey]}&";
            }

            // Removes the last '&', so the parameters join the body and the key with single
            // separators.
            strParams = strParams.Trim('&');
            //所有请求参数签名
            string evtatixSingnKey = EvtatixCommon.EnMD5($"{strBody}&{strParams}&key={ssAccount_Evtatix_CustKey}").ToUpper();

            var reqData = new EvtatixLedgerSetInfo()
            {
                ticket = ticket,
                service = "wallet.transfer.query",
                timestamp = timestamp,
                mch_code = mch_code,
                sign = evtatixSingnKey,
                body = new EvtatixLedgerTransferQueryBody()
                {
                    partner_id = partner_id,
                    apply_id = "",
                    out_trade_no = "",
                    out_biz_trade_no = settle.Id,
                    shop_id = shop_id,
                }
            };
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(reqData);
            string errMsg;
            var result = EvtatixCommon.GetEvtatixLegerQueryPost(evtatixApi, json, out errMsg);
            // Failures set LedgerStatus "3", which neither this job's filter ('1') nor the error
            // job's filter ('4') selects, so such a settle is not queried again by either job.
            if (result == null
                || string.IsNullOrEmpty(result.result_code)
                || result.status == 1
                || result.result_code.Equals("1")
                || result.body == null
                || result.body.status == "0")
            {
                settle.LedgerStatus = "3";
                settle.LedgerStatusDescription = "转账查询失败：" + (result == null ? errMsg : result.message);
                return;
            }
            // A settle still at "1" keeps matching this job's filter and is queried again on the
            // next four-hourly run.
            settle.LedgerStatus = result.body.status == "1" ? "1" : "2";
            settle.LedgerStatusDescription = "";
        }
    }
}
