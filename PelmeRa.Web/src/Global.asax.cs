/*
 * Starts the web application: configures logging, SignalR hubs, the database layer, areas, Web
 * API, MVC filters and routes, and the framework globals, then empties the Redis online-user list
 * and schedules recurring Quartz jobs. Each request stores a localhost server-status URL in the
 * static GlobalUrl.url, adds an open CORS header, and is bracketed by WebDb.BeginReq and
 * WebDb.EndReq. When the application ends, the code logs, waits five seconds and sends a GET to
 * the URL left by the most recent request. That shared URL is what links request handling to
 * shutdown.
 */
namespace PelmeRa.Web
{
    using System.Net.Http;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Mvc;
    using System.Web.Routing;
    using System.Web.SessionState;
    using System.Web.Http;
    using PelmeRa.Bll;
    using PelmeRa.Web.AutoJobs;
    using PelmeRa.Web.Classes;
    using PelmeRa.Web.Models;
    using LogConfig;
    using Microsoft.AspNet.SignalR;
    using Quanerel.Core;
    using Quanerel.Core.Config;
    using Quanerel.Web;
    using VellaVio.Web;
    using GalvaVio.Web;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using System.Threading;
    using Quartz;
    using Quartz.Impl;

    public class MvcApplication : HttpApplication
    {
        private System.Web.Caching.Cache httpRuntimeCache = HttpRuntime.Cache;
        public static object objLock = new object();
        
         
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new SessionFilterAttribute());
        }
        protected void Application_Start()
        {

            // Loads the log4net settings from the application configuration before any other
            // startup step runs.
            log4net.Config.XmlConfigurator.Configure();

            LogHelper.SetDebugLogAsync($"Application_Start  启动应用程序");
            
            HubConfiguration configuration = new HubConfiguration();
            //开启跨域访问    

            configuration.EnableCrossDomain = true;
            // Hub routes enter the route table before the MVC routes registered below, and the
            // table matches routes in order. Enabling cross-domain lets browser clients on other
            // origins connect.
            RouteTable.Routes.MapHubs(configuration);

            WebDb.InitApp();
            AreaRegistration.RegisterAllAreas();

            WebApiConfig.Register(GlobalConfiguration.Configuration);

            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);

            new PelmeRaBizGlobal();
            WebArchGlobal.RootNameSpace = "PelmeRa.Web";

            // The unqualified WebGlobal and GalvaVio.Web.WebGlobal are separate classes, and both
            // are given the same service client type.
            WebGlobal.SetSvcClientType(typeof(PelmeRaSvcClient));
            GalvaVio.Web.WebGlobal.SetSvcClientType(typeof(PelmeRaSvcClient));
            WebSoftGlobal.Init(Application, new PelmeRaGlobalNewAdapter());

            GlobalConfiguration.Configuration.MessageHandlers.Add(new Global.MessageHandler());  //消息处理

            WebGlobal.StartLoad_SimplePick = true;
            WebGlobal.StartLoad_SimpleList = true;
            WebGlobal.StartLoad_SheetPick = false;
            WebGlobal.StartLoad_SheetList = true;
            WebGlobal.SeqNoField = "Sequence";

            WebGlobal.ApproveFlag = "ApproveFlag";
            WebGlobal.ConfirmFlag = "ConfirmFlag";

            var IpAddress = SettingsConfig.GetValue("WebSocketServerIpAddress");

            // Users recorded as online before this start are cleared. The list is emptied and
            // written back with a two-hour expiry rather than deleted. When Get returns null,
            // nothing is written.
            List<OnLineUserInfo> OnLineUserList = SessionRedis.CacheManager.Get<List<OnLineUserInfo>>("OnLineUserInfo");
            if (OnLineUserList != null)
            {
                LogHelper.SetDebugLogAsync($"移除所有Redis啊，RemoveAllRedis(), OnLineUserList.Count= { OnLineUserList.Count}");
                OnLineUserList.RemoveRange(0, OnLineUserList.Count);
                SessionRedis.CacheManager.Set("OnLineUserInfo", OnLineUserList, TimeSpan.FromHours(2));
            }

            StartAutoJobs();
        }

        //程序崩溃、或者其他原因结束，执行的退出前的操作
        protected void Application_End()
        {
            Dispose();

            Console.WriteLine(GlobalUrl.url);
            LogConfig.LogHelper.SetDebugLogAsync("应用程序结束：调用重启接口2：" + GlobalUrl.url);
            System.Threading.Thread.Sleep(5 * 1000);
            LogHelper.SetDebugLogAsync($"应用程序结束：调用重启接口1：" + GlobalUrl.url);
            HttpClient myHttpClient = new HttpClient(new HttpClientHandler
            {
                ClientCertificateOptions = ClientCertificateOption.Automatic
            });
            // The GET targets the application's own server-status endpoint, as recorded by the
            // last request. The task is not awaited, so the method returns without waiting for a
            // response.
            myHttpClient.GetAsync(GlobalUrl.url);
        }

        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
            // Overwritten on every request from that request's port and application path, always
            // with host localhost. For example, port 8080 and path /shop give a localhost address
            // on port 8080 ending in /shop/api/ServerStatus/index.
            GlobalUrl.url = string.Format("http://localhost:{0}{1}/api/ServerStatus/index", HttpContext.Current.Request.Url.Port, HttpContext.Current.Request.ApplicationPath);

            HttpContext.Current.Response.AddHeader("Access-Control-Allow-Origin", "*");  //添加跨域访问

            WebDb.BeginReq("");
        }

        protected void Application_EndRequest(Object sender, EventArgs e)
        {
            WebDb.EndReq();
        }
        private void StartAutoJobs()
        {
            {
                // Each job gets its own factory instance. The six ticket jobs differ only in their
                // identifier and two numeric arguments; the later jobs take no arguments.
                ScheduleJobFactory job8 = new ScheduleJobFactory();
                job8.CreateTicketsJob("1", 8, 0);

                ScheduleJobFactory job16 = new ScheduleJobFactory();
                job16.CreateTicketsJob("2", 16, 0);
                ScheduleJobFactory jobFour = new ScheduleJobFactory();
                jobFour.CreateTicketsJob("4", 10, 00);

                ScheduleJobFactory job5 = new ScheduleJobFactory();
                job5.CreateTicketsJob("5", 20, 0);

                ScheduleJobFactory jobsix = new ScheduleJobFactory();
                jobsix.CreateTicketsJob("6", 23, 00);

                ScheduleJobFactory jobseven = new ScheduleJobFactory();
                jobseven.CreateTicketsJob("7", 14, 00);

                ScheduleJobFactory rechargeJob = new ScheduleJobFactory();
                rechargeJob.CreateRechargeStagingLimitJob();

                // 新升级包定时删除
                ScheduleJobFactory delUpgradePack = new ScheduleJobFactory();
                delUpgradePack.CreateDelUpgradePackJob();

                ScheduleJobFactory evtatixLedgerQueryJob = new ScheduleJobFactory();
                evtatixLedgerQueryJob.CreateEvtatixLedgerQueryJob();

                ScheduleJobFactory evtatixLedgerErrorQueryJob = new ScheduleJobFactory();
                evtatixLedgerErrorQueryJob.CreateEvtatixLedgerErrorQueryJob();

                // 清空日志
                DelLog();


            }
        }

        private void DelLog()
        {
            DelLogJob delJob = new DelLogJob();
            // Runs the cleanup once, synchronously and with a null job context, so old logs are
            // removed at startup without waiting for the first scheduled run.
            delJob.Execute(null);//先执行一次
            //创建调度
            IScheduler sched = new StdSchedulerFactory().GetScheduler();   //实例化Scheduler
            //创建作业
            IJobDetail job = JobBuilder.Create<DelLogJob>().WithIdentity(nameof(DelLogJob), "Default").Build();
            //创建触发器
            ITrigger trigger = TriggerBuilder.Create().WithIdentity("DelLogTrigger", "Default")
                .WithCronSchedule("0 0 2 * * ?").Build();

            // Quartz cron fields are seconds, minutes, hours, day, month and weekday, so this
            // trigger fires daily at 02:00:00.
            sched.ScheduleJob(job, trigger);//注册trigger
            sched.Start();
        }
    }
}
