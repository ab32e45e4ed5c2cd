/*
 * Builds a SessUser for an operator, writes operation log rows, manages a local Redis Windows
 * service and resolves the client address. UpdateSession fills a SessUser from three sources, all
 * read through the Biz proxies: the operator record, its roles and branches, and many system
 * settings. It then stamps the user with the IPv4 address from GetIpv4Address, which builds on
 * GetClientIp, and stores the user in the Redis session under "User". The Log, LogAction,
 * InsertLog and ExecLog methods read the current user through Sess.User, and each writes at most
 * one SysLog row with a millisecond timestamp. InstallRedis relies on ProcessXcopy to copy bundled
 * files before it runs an install script. GetValueToSql builds an item search fragment whose
 * fields follow the user's System_Sheet_QueryItemConditions string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using ZalvoRa.Core;
using GalvaVio.Web;
using PelmeRa.Model;
using System.Web.Http;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using System.ServiceProcess;
using System.Net.Http;
using System.Net;
using System.Net.Http.Headers;
using System.Diagnostics;
using System.Net.Sockets;
using SessionRedis;

namespace PelmeRa.Web
{
    #region Biz业务接口对象
    /// <summary>
    /// 应用项目共享功能或配置。
    /// </summary>
    public class Share
    {
        /// <summary>
        /// 服务器端物理地址
        /// </summary>
        public static string appRootPath = HttpContext.Current == null ? "" : HttpContext.Current.Request.PhysicalApplicationPath;

        /// <summary>
        /// 更新Session中的用户权限部分。
        /// </summary>
        internal static SessUser UpdateSession(string strOperatorId, SessionRedis.Session currentSession)
        {
            //操作员
            Operator currentOper = OperatorBiz.Proxy.SearchByKey(strOperatorId);
            // The SessUser is returned even when the operator id matches nothing; then every field
            // keeps its default and the session is not written.
            SessUser user = new SessUser();
            if (currentOper != null)
            {
                //权限部分
                user.Name = currentOper.Name.Trim();
                user.ID = currentOper.Id.Trim();
                //操作员角色
                Branch branch = BranchBiz.Proxy.Load(currentOper.BranchId);
                // Role ids are joined with a ';' after each one, so roles R1 and R2 give "R1;R2;",
                // and an empty relation table gives an empty string.
                DataTable dt = OperatorBiz.Proxy.GetOperRoleRelationByOper(currentOper.Id);
                string strRoleNO = "";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    strRoleNO += dt.Rows[i]["RoleId"].ToString().Trim() + ";";
                }
                user.RoleNO = strRoleNO;

                //销售员
                user.HideActualPriceFlag = currentOper.HideCostPriceFlag;
                user.HideCostPriceFlag = currentOper.HideCostPriceFlag;
                user.HideDeliveryPriceFlag = currentOper.HideDeliveryPriceFlag;
                user.HbPurchasePriceFlag = currentOper.HbPurchasePriceFlag;
                user.HideSalesPriceFlag = currentOper.HideSalesPriceFlag;
                user.OrganNo = currentOper.BranchId;

                //操作员分店
                Branch operBranch = BranchBiz.Proxy.Load(currentOper.BranchId);
                user.OperBranchId = operBranch.Id;
                user.OperBranchName = operBranch.Name;
                user.OperBranchProperty = operBranch.Property;
                user.OperBranchParentId = operBranch.ParentId;

                //收银员
                user.CashierFlag = currentOper.CashierFlag;
                //折扣权限
                user.DiscountAmt = currentOper.DiscountAmt;
                //门店折让
                user.SheetDiscountAmtRate = currentOper.SheetDiscountAmtRate;
                //营业员权限
                user.OperatorFlag = currentOper.OperatorFlag;
                //销售员权限
                user.SalesmanFlag = currentOper.SalesmanFlag;
                //查看所有销售员单据
                user.BrowserAllSaleMansFlag = currentOper.BrowserAllSaleMansFlag;
                //营业店权限
                user.Property = operBranch.Property;
                //分店默认仓
                user.OperPOSStorageId = branch.DefaultPOSStorage;
                // The default POS storage is read from branch, which was loaded with the same
                // BranchId as operBranch.
                user.OperPOSStorageName = branch.DefaultPOSStorageName;
                //分店默认配送中心
                if (!string.IsNullOrEmpty(operBranch.DeliveryBranchId))
                {
                    // The distribution-centre fields are filled only when the operator's branch
                    // names a DeliveryBranchId; otherwise they keep their defaults.
                    Branch dc = BranchBiz.Proxy.Load(operBranch.DeliveryBranchId);
                    user.OperDCBranchId = dc.Id;
                    user.OperDCBranchName = dc.Name;
                }
                // These five grant flags are stored as the strings "1" or "0" rather than as
                // booleans.
                user.ParticularGrantFlag = currentOper.ParticularGrantFlag ? "1" : "0";
                user.SubordinateGrantFlag = currentOper.SubordinateGrantFlag ? "1" : "0";
                user.SuperGrantFlag = currentOper.SuperGrantFlag ? "1" : "0";
                user.GrantSupplierFlag = currentOper.GrantSupplierFlag ? "1" : "0";
                user.GrantItemClsFlag = currentOper.GrantItemClsFlag ? "1" : "0";

                var GrantBranchStr = currentOper.GrantBranch;
                // Splitting on ';' drops empty pieces, so "01;02;" yields ["01","02"]; a null or
                // empty GrantBranch leaves user.GrantBranch at its default.
                if (!string.IsNullOrEmpty(GrantBranchStr))
                {
                    List<string> listBranch = new List<string>();
                    GrantBranchStr.Split(';').ToList().ForEach(t =>
                    {
                        if (!string.IsNullOrEmpty(t))
                        {
                            listBranch.Add(t);
                        }
                    });
                    user.GrantBranch = listBranch.ToArray();
                }

                // This falls back to "Z" when the setting is unset, while System_MultiVersion_Type
                // below reads the same key with a fallback of "0".
                user.MultiVersion_Type = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_MultiVersion_Type", "Z");

                //查询报表时间为多少天（一般为半年）
                user.ReportQueryDays = BaseUtil.VarToInt(DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Report_QueryDuration", null));

                //查询单据时间为多少天（一般为31天，含当天）
                string sheetQueryDaysStr = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Sheet_QueryDuration", null);
                // The sheet range includes today: a setting of 31 gives AddDays(-30), which covers
                // today and the 30 days before it.
                if (!string.IsNullOrEmpty(sheetQueryDaysStr))
                {
                    user.SheetQueryDaysBegin = DateTime.Today.AddDays(-BaseUtil.VarToInt(sheetQueryDaysStr) + 1).ToString("yyyy-MM-dd");
                }
                else
                {
                    // Without the setting, the begin date falls back to 31 days before today.
                    user.SheetQueryDaysBegin = DateTime.Today.AddDays(-31).ToString("yyyy-MM-dd");
                }
                // Both dates come from the server's local date and use the yyyy-MM-dd format.
                user.SheetQueryDaysEnd = DateTime.Today.ToString("yyyy-MM-dd");

                //分店配送权限 
                user.DeliveryFlag = BranchBiz.Proxy.Load(currentOper.BranchId).DeliveryFlag;
                //是否代理商
                user.SystemBusinessInstead = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Business_Instead", "0") == "1";
                //是否允许负库存
                user.SystemStockNegativeAlert = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Stock_NegativeAlert", "0");
                //总部是否管理多台账系统
                user.bossSerial_No = DataBiz<MiscBiz>.Proxy.GetSystemValue("BossSerial_No", "");
                //小数点保留方式
                user.SystemQuantityPrecision = Convert.ToInt32(DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Quantity_DecimalAdjuste", "0"));
                // Like the quantity precision above, these use Convert.ToInt32, so a stored value
                // that is not an integer throws and aborts the whole session build.
                user.SystemPricePrecision = Convert.ToInt32(DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Price_DecimalAdjuste", "0"));
                user.SystemAmountPrecision = Convert.ToInt32(DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Amount_DecimalAdjuste", "0"));
                //操作员增价率是否启用增价率，提高采购单价上限权限
                user.PurchasePriceRaiseRateFlag = currentOper.PurchasePriceRaiseRateFlag;
                user.PurchasePriceRaiseRate = currentOper.PurchasePriceRaiseRate;
                //操作员降价率是否启用降价率，降低降价上限权限
                user.SalesPriceLowerRateFlag = currentOper.SalesPriceLowerRateFlag;
                user.SalesPriceLowerRate = currentOper.SalesPriceLowerRate;
                //单据商品合并设置
                string systemSheetItemMerge = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Sheet_RepeatItemAutoMerge", "0");
                // When System_Sheet_NoRepeatItem is "1", it overrides the merge setting with "2",
                // whatever RepeatItemAutoMerge holds; otherwise the merge value ("0" by default)
                // passes through.
                if (DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Sheet_NoRepeatItem", "0") == "1")
                    systemSheetItemMerge = "2";
                user.SystemSheetItemMerge = systemSheetItemMerge;
                //是否打印检查商品
                user.SystemSheetPrintCheck = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Sheet_PrintCheck", "0");
                //审批是否弹提示
                user.SystemSheetApprovePrompt = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Sheet_ApprovePrompt", "0");
                user.System_MultiVersion_Ident = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_MultiVersion_Ident", "0");
                user.System_MultiVersion_Type = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_MultiVersion_Type", "0");
                // This flag is read from System_Sheet_RedFlag and is true only for the exact
                // string "1".
                user.SystemReverseAllowed = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Sheet_RedFlag", "0") == "1";
                //是否过单复制数量
                user.System_CopyItemQty = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_CopyItemQty", "0") == "1";
                //零售过单是否启用预售
                user.Retail_OpenYs = DataBiz<MiscBiz>.Proxy.GetSystemValue("Retail_OpenYs", "0") == "1";
                //配送是否询价模式
                user.Delivery_EnquiryTemplate_Flag = DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_EnquiryTemplate_Flag", "0") == "1";
                //配送参照调拨是否复制实际价汇总数据
                user.Delivery_Change_ActualPriceSubAmt = DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_Change_ActualPriceSubAmt", "0") == "1";
                //零售调拨其他分店单据是否产生新订单
                user.UseOldOrder_FreshNumber = DataBiz<MiscBiz>.Proxy.GetSystemValue("UseOldOrder_FreshNumber", "0") == "1";
                //零售调拨其他分店单据是否产生新订单(净订货还是订货调整量)
                user.UseOldOrder_FreshNumberOrALL = DataBiz<MiscBiz>.Proxy.GetSystemValue("UseOldOrder_FreshNumberOrALL", "0");
                //配送参照订单是否产生新订单
                user.Delivery_UseOldOrder_FreshNumber = DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_UseOldOrder_FreshNumber", "0") == "1";

                //配送按包装整数倍
                user.DeliveryUnitFactor_Integral_Multiple = DataBiz<MiscBiz>.Proxy.GetSystemValue("DeliveryUnitFactor_Integral_Multiple", "0") == "1";


                //回车跳行
                user.SysTem_EnterToNextRow = DataBiz<MiscBiz>.Proxy.GetSystemValue("SysTem_EnterToNextRow", "0") == "1";
                //查询商品条件
                user.System_Sheet_QueryItemConditions = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Sheet_QueryItemConditions", "11111");
                //隐藏供应商(快码开启，只有服装开启才生效)
                user.System_HideSupplierFlag = false;

                //手机版大字体
                user.BigFont_Flag = DataBiz<MiscBiz>.Proxy.GetSystemValue("BigFont_Flag", "0") == "1";

                // System_HideSupplierFlag is read only when the branch Property is "8" or "6";
                // every other branch keeps false.
                if (user.Property == "8" || user.Property == "6")
                {
                    user.System_HideSupplierFlag = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_HideSupplierFlag", "0") == "1" ? true : false;
                }

                // A default bill branch is set only when the query returns exactly one row; no
                // rows or several rows leave DefaultBranch unset. The branch id and name are
                // packed into one value by BaseUtil.EncodeKey.
                DataTable dtDefaultBranch = OperatorBiz.Proxy.GetBillDefaultBranchByUserId(strOperatorId, user.OperBranchId, user.SystemBusinessInstead);
                if (dtDefaultBranch != null && dtDefaultBranch.Rows.Count == 1)
                {
                    string rodDefaultBranchId = dtDefaultBranch.Rows[0]["BranchId"].ToString();
                    string rodDefaultBranchName = dtDefaultBranch.Rows[0]["BranchName"].ToString();
                    user.DefaultBranch = BaseUtil.EncodeKey(rodDefaultBranchId, rodDefaultBranchName);
                }

                // This needs a live HttpContext, because GetIpv4Address reads the request's server
                // variables through GetClientIp.
                user.LoginIP = GetIpv4Address();

                // The user is written under the key "User" only after every lookup above has
                // succeeded, so an exception earlier leaves the stored session entry untouched.
                // Sess.Forget is then given this session's id.
                currentSession.Set<SessUser>("User", user);
                Sess.Forget(currentSession.SessionId);
            }


            return user;
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="ss">系统参数</param>
        /// <param name="StrOldValue">原来的值</param>
        /// <param name="settingName">类型描述</param>
        public static void InsertLog(SysSetting ss, string StrOldValue, string settingName)
        {
            // A settings-change row is written only when the old and new values differ by ordinal
            // string comparison. User fields that are null become the literal text "null", but
            // empty strings are kept as they are, unlike Log, which maps empty strings to "null"
            // as well.
            PelmeRa.Model.SysManagement.SysLog log = new PelmeRa.Model.SysManagement.SysLog();
            log.OperId = Sess.User.ID == null ? "null" : Sess.User.ID;
            log.OperName = Sess.User.Name == null ? "null" : Sess.User.Name;
            log.LoginIp = Sess.User.LoginIP == null ? "null" : Sess.User.LoginIP;
            log.BranchId = Sess.User.OrganNo == null ? "null" : Sess.User.OrganNo;
            log.LogType = "0";
            // FuncName joins the caller's category label and the setting name with '-', e.g.
            // "Stock-System_Stock_NegativeAlert".
            log.FuncName = settingName + "-" + ss.Name;
            log.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            log.Description = "原值:" + StrOldValue + ";新值:" + ss.Value;

            if (StrOldValue != ss.Value)
            {
                PelmeRa.Bll.SysManagement.SysLogBiz.Proxy.Insert(log);
            }
        }

        //用户登录与退出的日志
        public static void LogAction(string func_name, string action, string userId = "", string ip = "")
        {
            // The session user is preferred; if there is none or its ID is blank, the operator is
            // loaded by userId instead; with neither, nothing is logged.
            if (Sess.User != null && Sess.User.ID.VarToStr() != "")
            {
                // This goes through Log, which reads Sess.User again, so LoginIp and BranchId come
                // from the session.
                Log(func_name, "[" + Sess.User.ID + "]" + Sess.User.Name + action);
            }
            //传参
            else if (userId != "")
            {
                // This path does not touch the session, so it works before a session user exists.
                // The IP comes from the ip argument, which is empty by default.
                var user = OperatorBiz.Proxy.Load(userId);
                // An unknown userId, or an operator whose Id is blank, writes nothing.
                if (user != null && user.Id.VarToStr() != "")
                {
                    PelmeRa.Model.SysManagement.SysLog log = new PelmeRa.Model.SysManagement.SysLog();
                    log.OperId = user.Id;
                    log.OperName = user.Name;
                    log.LoginIp = ip;
                    log.BranchId = user.BranchId;
                    log.LogType = "0";
                    log.FuncName = func_name;
                    log.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    // The same "[id]name" + action format as the session branch, so both paths
                    // produce alike descriptions.
                    log.Description = "[" + user.Id + "]" + user.Name + action;
                    PelmeRa.Bll.SysManagement.SysLogBiz.Proxy.Insert(log);
                }
            }
        }
        /// <summary>
        /// Writes one row with LogType "0" for the current session user, and stores null or empty
        /// user fields as the text "null". Sess.User must be non-null here, because its ID is read
        /// directly.
        /// </summary>
        public static void Log(string func_name, string desc)
        {
            PelmeRa.Model.SysManagement.SysLog log = new PelmeRa.Model.SysManagement.SysLog();
            log.OperId = string.IsNullOrEmpty(Sess.User.ID) ? "null" : Sess.User.ID;
            log.OperName = string.IsNullOrEmpty(Sess.User.Name) ? "null" : Sess.User.Name;
            log.LoginIp = string.IsNullOrEmpty(Sess.User.LoginIP) ? "null" : Sess.User.LoginIP;
            log.BranchId = string.IsNullOrEmpty(Sess.User.OrganNo) ? "null" : Sess.User.OrganNo;
            log.LogType = "0";
            log.FuncName = func_name;
            log.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            log.Description = desc;
            PelmeRa.Bll.SysManagement.SysLogBiz.Proxy.Insert(log);
        }

        /// <summary>
        /// Builds the same row as the session overload but takes its fields from the passed user,
        /// so it works without Sess.User, e.g. with the SessUser returned by UpdateSession.
        /// </summary>
        public static void Log(string func_name, string desc, SessUser user)
        {
            PelmeRa.Model.SysManagement.SysLog log = new PelmeRa.Model.SysManagement.SysLog();
            log.OperId = string.IsNullOrEmpty(user.ID) ? "null" : user.ID;
            log.OperName = string.IsNullOrEmpty(user.Name) ? "null" : user.Name;
            log.LoginIp = string.IsNullOrEmpty(user.LoginIP) ? "null" : user.LoginIP;
            log.BranchId = string.IsNullOrEmpty(user.OrganNo) ? "null" : user.OrganNo;
            log.LogType = "0";
            log.FuncName = func_name;
            log.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            log.Description = desc;
            PelmeRa.Bll.SysManagement.SysLogBiz.Proxy.Insert(log);
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="func_name">功能名称</param>
        /// <param name="desc">描述</param>
        internal static void ExecLog(string func_name, string desc)
        {
            // Uses the same fields as InsertLog's row but with LogType "1", and always writes;
            // only null user fields become "null", while empty strings are kept.
            PelmeRa.Model.SysManagement.SysLog log = new PelmeRa.Model.SysManagement.SysLog();
            log.OperId = Sess.User.ID == null ? "null" : Sess.User.ID;
            log.OperName = Sess.User.Name == null ? "null" : Sess.User.Name;
            log.LoginIp = Sess.User.LoginIP == null ? "null" : Sess.User.LoginIP;
            log.BranchId = Sess.User.OrganNo == null ? "null" : Sess.User.OrganNo;
            log.LogType = "1";
            log.FuncName = func_name;
            log.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            log.Description = desc;
            PelmeRa.Bll.SysManagement.SysLogBiz.Proxy.Insert(log);
        }

        /// <summary>
        /// 检测服务器是否已经安装Redis
        /// </summary>
        /// <returns></returns>
        public static bool CheckRedis()
        {
            // Enumerates every installed Windows service and returns true on the first whose
            // ServiceName equals "Redis" exactly, which is a case-sensitive match.
            bool result = false;
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController service in services)
            {
                if (service.ServiceName == "Redis")
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Redis服务状态
        /// </summary>
        /// <returns></returns>
        public static int GetServiceStatus(string serviceName)
        {
            // Returns the status of the service named "Redis" as an int of ServiceControllerStatus
            // (e.g. Running is 4). When no such service exists, it reports Stopped (1), so a
            // missing service and a stopped one look the same to the caller.
            int result = (int)ServiceControllerStatus.Stopped;
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController service in services)
            {
                if (service.ServiceName == "Redis")
                {
                    result = (int)service.Status;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// 安装Redis服务
        /// </summary>
        public static void InstallRedis()
        {
            // Copies the bundled tools\Redis folder to the directory two levels above the
            // application base directory, then runs installAndStartRedis.bat from inside the copy
            // through cmd /c. Any exception is logged and swallowed, so the caller gets no signal
            // of failure.
            try
            {
                string nowPath = AppDomain.CurrentDomain.BaseDirectory; // 获取当前路径
                string redisSourcePath = Path.Combine(nowPath, "tools\\Redis");

                DirectoryInfo dir1 = new DirectoryInfo(nowPath);
                // Parent.Parent climbs two levels, e.g. a base of C:\web\app\ gives C:\ as the
                // copy target.
                string redisTargetPath = dir1.Parent.Parent.FullName;
                // The copy must finish before the script starts, because the script runs from the
                // copied folder; ProcessXcopy waits for xcopy to exit.
                ProcessXcopy(redisSourcePath, redisTargetPath);

                Process pro = Process.Start(new ProcessStartInfo()
                {
                    CreateNoWindow = false,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Normal,
                    FileName = "cmd.exe",
                    Arguments = "/c installAndStartRedis.bat",
                    RedirectStandardOutput = true,
                    RedirectStandardInput = true,
                    RedirectStandardError = true,
                    WorkingDirectory = Path.Combine(redisTargetPath, "Redis-x64-3.2.100")
                });

                using (pro)
                {
                    // Standard output is read to the end before WaitForExit; with output
                    // redirected, waiting first could block once the pipe buffer fills.
                    string output = pro.StandardOutput.ReadToEnd();
                    LogConfig.LogHelper.SetDebugLogAsync("InstallRedis" + output);
                    pro.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
            }
        }
        /// <summary>
        /// 使用xcopy拷贝文件夹
        /// </summary>
        /// <param name="SourceDirectory"></param>
        /// <param name="TargetDirectory"></param>
        public static void ProcessXcopy(string SourceDirectory, string TargetDirectory)
        {
            // Runs xcopy and waits for it: /s copies subdirectories (skipping empty ones) and /y
            // overwrites without prompting. Both paths are quoted so that spaces survive. A
            // failure to start is logged rather than thrown, and xcopy's exit code is not read.
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = false;
            // The file name has no path, so xcopy is found through the system search path.
            startInfo.FileName = "xcopy";//需要执行的程序路径
            startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
            startInfo.Arguments = "\"" + SourceDirectory + "\" \"" + TargetDirectory + "\" /s /y";
            try
            {
                using (System.Diagnostics.Process reg = System.Diagnostics.Process.Start(startInfo))
                {
                    reg.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
            }
        }

        /// <summary>
        /// 获取外部输入的IP地址
        /// </summary>
        /// <returns></returns>
        public static string GetClientIp()
        {
            string ip = "";
            if (System.Web.HttpContext.Current.Request.ServerVariables["HTTP_VIA"] != null && System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null)
                ip = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].Split(',')[0];
            else
                ip = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

            return ip;
        }

        /// <summary>
        /// 获取IPV4地址
        /// </summary>
        /// <returns></returns>
        public static string GetIpv4Address()
        {
            var ipv4Address = string.Empty;

            var hostAddresses = Dns.GetHostAddresses(GetClientIp());

            foreach (var hostAddress in hostAddresses)
            {
                // Comparing the enum name "InterNetwork" is the same test as
                // AddressFamily.InterNetwork, which means IPv4.
                if (hostAddress.AddressFamily.ToString() == "InterNetwork")
                {
                    ipv4Address = hostAddress.ToString(); ;
                    break;
                }
            }

            if (ipv4Address != string.Empty)
            {
                return ipv4Address;
            }

            var addressList = hostAddresses.Where(a => a.IsIPv4MappedToIPv6).Select(a => a.MapToIPv4()).ToArray();

            foreach (var address in addressList)
            {
                if (address.AddressFamily.ToString() == "InterNetwork")
                {
                    ipv4Address = address.ToString();
                    break;
                }
            }

            return ipv4Address;
        }


        /// <summary>
        /// Returns a fragment beginning with " and (", to be appended to an existing WHERE on Item.
        /// It matches the search text against the item code, barcode, name, mnemonic code and
        /// third-party id. Single quotes in the text are doubled and surrounding spaces trimmed,
        /// e.g. ab'c becomes ab''c. A getItemWay of "cb" limits the fields to those switched on in
        /// the user's settings; any other value uses all five.
        /// </summary>
        internal static string GetValueToSql(string value, string getItemWay = "")
        {
            value = value.Replace("'", "''").Trim();

            // The barcode lookup runs on every call, but its result is used only when the trimmed
            // text has at least 6 characters.
            string barCodeItemIds = PelmeRa.Bll.EntityBiz<ItemBarcodeBiz, ItemBarcode>.Proxy.GetItemStrByBarCode(value);

            string strWhere = "";

            //如果是采办的模糊匹配按权限配置
            if (getItemWay == "cb")
            {
                // Seeding with 1=2 keeps the clause valid and false when every flag is off:
                // "00000" yields " and (1=2 )", which matches no item.
                strWhere = " and (1=2 ";
                string systemSheetQueryItemConditions = Sess.User.System_Sheet_QueryItemConditions;
                // Each of the first five characters of System_Sheet_QueryItemConditions turns one
                // field on when it is "1", in the order code, barcode, name, mnemonic code,
                // third-party id; e.g. "10100" searches by code prefix and by name. A string
                // shorter than five characters makes Substring throw.
                if (systemSheetQueryItemConditions.Substring(0, 1) == "1")
                    strWhere += string.Format(" or Item.Id like '{0}%' ", value); // 商品编码

                if (systemSheetQueryItemConditions.Substring(1, 1) == "1")
                    strWhere += string.Format(" or Item.Barcode like '%{0}' ", value);// 商品条码

                if (systemSheetQueryItemConditions.Substring(2, 1) == "1")
                    strWhere += string.Format(" or Item.Name LIKE '%{0}%' ", value);// 商品名称

                if (systemSheetQueryItemConditions.Substring(3, 1) == "1")
                    strWhere += string.Format(" or Item.MnemonicCode LIKE '%{0}%' ", value);// 简码

                if (systemSheetQueryItemConditions.Substring(4, 1) == "1")
                    strWhere += string.Format(" or Item.ThirdPartyID LIKE '%{0}%' ", value);// 第三方ID

                //按条码查询6位产品编码
                if (value.Length >= 6 && !string.IsNullOrEmpty(barCodeItemIds))
                {
                    // Adds the item ids found for the barcode as an IN list, placed between the
                    // quotes as GetItemStrByBarCode returned them.
                    strWhere += string.Format(" or Item.Id in ('{1}')", value, barCodeItemIds);
                }
                strWhere += ")";
            }
            else
            {
                // The code is matched as a prefix, the barcode as a suffix, and the other three
                // fields anywhere in their text.
                strWhere = string.Format(@" and (Item.Id like '{0}%'
                                or Item.Barcode like '%{0}' 
                                or Item.Name LIKE '%{0}%' 
                                or Item.MnemonicCode LIKE '%{0}%' 
                                or Item.ThirdPartyID LIKE '%{0}%')", value); // 商品编码

                //按条码查询6位产品编码
                if (value.Length >= 6 && !string.IsNullOrEmpty(barCodeItemIds))
                {
                    // Rebuilds the whole clause with the barcode IN list added, replacing the
                    // clause above instead of appending to it.
                    strWhere = string.Format(@" and (Item.Id like '{0}%' 
                            or Item.Barcode like '%{0}' 
                            or Item.Name LIKE '%{0}%' 
                            or Item.MnemonicCode LIKE '%{0}%' 
                            or Item.ThirdPartyID LIKE '%{0}%'
                            or Item.Id in ('{1}'))", value, barCodeItemIds);
                }
            }

            return strWhere;
        }
    }
    #endregion

    #region 业务对象工厂
    /// <summary>
    /// 业务对象工厂。
    /// </summary>
    public class PelmeRaSvcClient : SvcClient
    {
        /// <summary>
        /// 根据实体类型获取相应的业务对象。
        /// </summary>
        public override object GetBizObject(Type entityType)
        {
            // Finds the business object by naming convention: entity type Operator becomes
            // "OperatorBiz", which is then looked up in PelmeRaBizGlobal.Instance.
            string bizClassName = entityType.Name + "Biz";
            return PelmeRaBizGlobal.Instance.FindBizObject(bizClassName);
        }
    }
    #endregion

    /// <summary>
    /// The page holds no login logic; every request to it is redirected to index.html at the same
    /// path.
    /// </summary>
    public class Login : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            var url = Request.Url.ToString().ToLower().Replace("login.aspx", "index.html");
            // Passing true ends the response, so nothing else on the page runs after the redirect.
            Response.Redirect(url, true);
        }
    }

    /// <summary>
    /// 权限类,根据权限Id判断快码设置了哪些权限
    /// </summary>
    public class PowerItem
    {
        /// <summary>
        /// 浏览
        /// </summary>
        public bool CanBrowse { get; set; }
        /// <summary>
        /// 新增
        /// </summary>
        public bool CanInsert { get; set; }
        /// <summary>
        /// 修改
        /// </summary>
        public bool CanUpdate { get; set; }
        /// <summary>
        /// 删除
        /// </summary>
        public bool CanDelete { get; set; }
        /// <summary>
        /// 导出
        /// </summary>
        public bool CanExport { get; set; }
        /// <summary>
        /// 打印
        /// </summary>
        public bool CanPrint { get; set; }


        #region
        /// <summary>
        /// 确认
        /// </summary>
        public bool CanConfirm { get; set; }
        /// <summary>
        /// 审批
        /// </summary>
        public bool CanApprove { get; set; }
        /// <summary>
        /// 反审批
        /// </summary>
        public bool CanRevApprove { get; set; }
        /// <summary>
        /// 复制
        /// </summary>
        public bool CanCopy { get; set; }
        /// <summary>
        /// 反确认
        /// </summary>
        public bool CanStop { get; set; }
        /// <summary>
        /// 红冲零售提货单
        /// </summary>
        public bool CanReverse;
        /// <summary>
        /// 终止方案
        /// </summary>
        public bool CanStopScheme;
        /// <summary>
        /// 粘贴吊牌
        /// </summary>
        public bool CanPasteLabel;
        /// <summary>
        /// 分配导购员
        /// </summary>
        public bool CanAssignSalesman;
        /// <summary>
        /// 发送短信
        /// </summary>
        public bool CanSendMessage;
        /// <summary>
        /// 手动返款
        /// </summary>
        public bool CanManualReturn;


        /// <summary>
        /// 撤消审批
        /// </summary>
        public bool CanRelease { get; set; }
        /// <summary>
        /// 过单
        /// </summary>
        public bool CanUpdSheet { get; set; }
        /// <summary>
        /// 作废
        /// </summary>
        public bool CanCancel { get; set; }
        /// <summary>
        /// 新增会员
        /// </summary>
        public bool CanMakeCard { get; set; }
        /// <summary>
        /// 新增会员储值
        /// </summary>
        public bool CanDeposit { get; set; }
        /// <summary>
        /// 会员短信模板
        /// </summary>
        public bool CanSendMsg { get; set; }
        /// <summary>
        /// 会员权限
        /// </summary>
        public bool CanLoadAll { get; set; }
        /// <summary>
        /// 发送开始
        /// </summary>
        public bool CanSendBegin { get; set; }
        /// <summary>
        /// 发送取消
        /// </summary>
        public bool CanSendCancel { get; set; }
        /// <summary>
        /// 发送完毕
        /// </summary>
        public bool CanSendComplete { get; set; }
        /// <summary>
        /// 挂失
        /// </summary>
        public bool Canlost { get; set; }
        /// <summary>
        /// 解挂
        /// </summary>
        public bool Canresume { get; set; }
        /// <summary>
        /// 退卡
        /// </summary>
        public bool Canreturn { get; set; }
        /// <summary>
        /// 作废
        /// </summary>
        public bool Candestroy { get; set; }
        /// <summary>
        /// 批量变更
        /// </summary>
        public bool Canbanchdo { get; set; }
        /// <summary>
        /// 批量储值
        /// </summary>
        public bool CanbDepositF { get; set; }
        /// <summary>
        /// 设置列
        /// </summary>
        public bool CanSettingCol { get; set; }
        /// <summary>
        /// 核查对账
        /// </summary>
        public bool CanCheckAccount { get; set; }
        /// <summary>
        /// 做账
        /// </summary>
        public bool CanOperate { get; set; }
        /// <summary>
        /// 特价
        /// </summary>
        public bool CanPertinent { get; set; }
        /// <summary>
        /// 参数设置
        /// </summary>
        public bool CanSetInterface { get; set; }
        /// <summary>
        /// 批量过单
        /// </summary>
        public bool CanBatchApprove { get; set; }
        /// <summary>
        /// 账户转换
        /// </summary>
        public bool CanTransfer { get; set; }
        /// <summary>
        /// 开户
        /// </summary>
        public bool CanOpenCard { get; set; }
        /// <summary>
        /// 开始发送
        /// </summary>
        public bool ExecSendBegin { get; set; }
        /// <summary>
        /// 取消发送
        /// </summary>
        public bool ExecSendCancel { get; set; }
        /// <summary>
        /// 完成发送
        /// </summary>
        public bool ExecSendComplete { get; set; }
        #endregion

        /// <summary>
        /// 账号管理延期
        /// </summary>
        public bool CanDelayDate { get; set; }
        /// <summary>
        /// 储值清零
        /// </summary>
        public bool CanDepositClear { get; set; }
        /// <summary>
        /// 是否能营销管家短信
        /// </summary>
        public bool CanYXSendMsg { get; set; }
        /// <summary>
        /// 是否能付款
        /// </summary>
        public bool CanReceive { get; set; }
        /// <summary>
        /// 续费
        /// </summary>
        public bool CanContinue { get; set; }
    }

}
