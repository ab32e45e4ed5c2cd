/*
 * Static helpers for the ASP.NET request pipeline. They include encryption wrappers, counters kept
 * in application and session state, page-name and URL utilities, browser checks, file streaming to
 * the response, and global error handling. Logging, permission and user lookups go through the
 * global adapters, so WebSoftGlobal.Init must run before those members are used. BeginRequest and
 * EndRequest work as a pair. On grid UpdateRow callbacks, BeginRequest swaps the response writer
 * for a buffer and records the swap in HttpContext.Items. EndRequest then restores the writer and
 * writes a fixed no-update reply.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Data.OleDb;
using System.Text;
using System.IO;
using VellaVio.Web;
using System.Reflection;

namespace GalvaVio.Web {
    /// <summary>
    /// 系统全局函数类
    /// </summary>
    public class SysUtil {
        /// <summary>
        /// 加密方法 
        /// </summary>
        /// <param name="source_str"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public static string Encrypt(string source_str, string flag) {

            // The flag argument is passed through as the DES key, so Decrypt must receive the same
            // flag to recover the text.
            return Quanerel.Core.Security.EncryptDES(source_str, flag);

        }

        /// <summary>
        /// 解密方法
        /// </summary>
        /// <param name="source_str"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public static string Decrypt(string source_str, string flag) {

            return Quanerel.Core.Security.DecryptDES(source_str, flag);

        }

        /// <summary>
        /// 字符加密,经过加密后的数据包括非打印字符，不能用于web文本框输入－－要用DataProtection.Store.User
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string EncrytString(string data) {

            // This uses the machine store, so the result can only be reversed by DecrytString.
            return DataProtection.Encrypt(data, DataProtection.Store.Machine);

        }

        /// <summary>
        /// 字符解密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string DecrytString(string data) {

            return DataProtection.Decrypt(data, DataProtection.Store.Machine);

        }

        /// <summary>
        /// 得到AUTOINCID类型在
        /// </summary>
        /// <returns></returns>
        public static int GetAppAutoIncID()
        {
            int autoincid;
            // The application lock serializes the read-increment-write sequence, so concurrent
            // requests never receive the same id. The finally block releases the lock even if the
            // conversion throws.
            Context.Application.Lock();
            try {
                autoincid = Common.VarToInt(Context.Application["AutoIncID"]);
                autoincid++;
                Context.Application["AutoIncID"] = autoincid;
            } finally {
                Context.Application.UnLock();
            }

            return (autoincid);
        }

        /// <summary>
        /// 当前HttpContext
        /// </summary>
        public static HttpContext Context {
            get {
                // This is null outside a request thread, and most members below dereference it
                // without checking.
                return HttpContext.Current;
            }
        }

        /// <summary>
        /// 得到模块的权限
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public static PowerItem GetFuncPower(string no)
        {
            if (!string.IsNullOrEmpty(no))
            {
                // Permission lookup is delegated to the registered soft adapter. An empty or null
                // module code throws instead of returning a default.
                return WebSoftGlobal.Adapter.GetUserPower(no);
            }
            else
            {
                throw new Exception("模块编码不能为空!");
            }
        }


        /// <summary>
        /// 执行日志
        /// </summary>
        /// <param name="cap">
        /// 功能：
        /// 登录，修改口令，上线，主界面，打开实体界面，打开子界面，打开dlg界面，修改，更新，打开缓存，保存缓存，缓存失效，删除缓存，执行
        /// </param>
        /// <param name="desc"></param>
        public static void ExecLog(string cap, string desc) {
            // This forwards to the adapter registered through WebArchGlobal. With the base
            // SoftGlobalAdapter defaults, nothing is recorded.
            WebArchGlobal.Adapter.ExecLog(cap, desc);
        }

        /// <summary>
        /// 日志
        /// </summary>
        /// <param name="cap"></param>
        /// <param name="desc"></param>
        public static void Log(string cap, string desc) {
            WebArchGlobal.Adapter.Log(cap, desc);
        }

        /// <summary>
        /// 处理Global.asax的异常
        /// </summary>
        public static void HandleError() {
            if (Context != null) {
                // Only the innermost exception is kept. Its full message and stack trace are
                // logged before any message is shown.
                Exception objErr = Context.Server.GetLastError();
                if (objErr == null) { return; }
                objErr = objErr.GetBaseException();
                SysUtil.Log("全局异常", objErr.Message + " StackTrace:" + objErr.StackTrace);
                string emsg = objErr.Message;

                // The user sees a generic database-error text instead of the OleDb message; the
                // log above still has the detail.
                if (objErr is OleDbException) emsg = "数据库错误";

                //Session为空时捕获异常
                if (!HasSession) {
                    Context.Server.ClearError();
                    Context.Response.Output.WriteLine("错误信息:" + HttpUtility.HtmlEncode(emsg));

                    Context.Response.End();
                } else {
                    // On message.aspx itself, the error is left uncleared and the method returns,
                    // so a failure while showing a message does not re-enter this path again and
                    // again.
                    if (Context.Request.Url.AbsolutePath.ToLower().IndexOf("message.aspx") >= 0) {
                        return; //防止死循环
                    }
                    //异常报错都当作是逻辑错误,而不是执行错误
                    Context.Server.ClearError();
                }
            }
        }

        /// <summary>
        /// Url加密Key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string EncryptKey(string key) {
            // The cipher text is URL-encoded so it can travel in a query string; DecryptKey
            // reverses both steps.
            return HttpUtility.UrlEncode(Encrypt(key, "12345679"));
        }

        /// <summary>
        /// 是否存在Session
        /// </summary>
        public static bool HasSession {
            get {
                // All three checks must pass: a current context, a session object, and a non-empty
                // user id from the WebArchGlobal adapter.
                if (HttpContext.Current == null) {
                    return false;
                }
                if (HttpContext.Current.Session == null) {
                    return false;
                }
                //==============Session中保存了用户长静态数据==================
                if (string.IsNullOrEmpty(VellaVio.Web.WebArchGlobal.Adapter.GetUserID())) {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 获得页面名称
        /// </summary>
        /// <returns></returns>
        internal static string GetPageName(Type pagetype) {
            // Only the part before the first underscore is kept, so a generated type name such as
            // "order_aspx" yields "order".
            return pagetype.Name.Split('_')[0]; //适配自动产生的页面类
        }

        /// <summary>
        /// 获得页面名称
        /// </summary>
        /// <returns></returns>
        internal static string GetPageName() {
            // Uses the current request's path, lowercased, through the string overload below.
            return GetPageName(Context.Request.Url.AbsolutePath.ToLower());
        }

        /// <summary>
        /// 获得页面名称
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetPageName(string url) {
            string page = url.ToLower();
            // Any URL without ".aspx" returns an empty string instead of a page name.
            if (page.IndexOf(".aspx") < 0) {
                return "";
            }
            // The last path segment is taken, then cut at the first dot.
            page = Common.GetLastWord(page, '/');
            return Common.GetFirstWord(page, '.');
        }

        /// <summary>
        /// 是否是回发
        /// </summary>
        internal static bool IsPostBack {
            get {
                // This checks only the HTTP method, so any POST counts as a postback, including
                // one that is not a form resubmission.
                return Context.Request.HttpMethod == "POST";
            }
        }

        /// <summary>
        /// 续传下载文件
        /// </summary>
        /// <param name="_fileName"></param>
        /// <param name="_fullPath"></param>
        /// <param name="_ContentType"></param>
        /// <param name="_speed"></param>
        public static void DownFile(string _fileName, string _fullPath, string _ContentType, long _speed) {
            HttpRequest Request = HttpContext.Current.Request;
            HttpResponse Response = HttpContext.Current.Response;
            FileStream fs = new FileStream(_fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            BinaryReader r = new BinaryReader(fs);
            try {
                //Http头:支持续传
                Response.AddHeader("Accept-Ranges", "bytes");
                Response.Buffer = false;
                long fileLength = fs.Length;
                long startPos = 0;
                int packSize = 1024 * 10;              //10K bytes
                // The delay per 10 KB packet throttles the rate to about _speed bytes per second.
                // For example, _speed = 102400 gives floor(1000*10240/102400)+1 = 101 ms per
                // packet.
                int sleep = (int)Math.Floor(1000 * packSize / (_speed * 1.0)) + 1;
                //续传
                if (Request.Headers["Range"] != null) {
                    Response.StatusCode = 206;
                    // A header such as "Range: bytes=500-" splits on '=' and '-' into
                    // ["bytes","500",""]. Item 1 gives the start offset 500; any end offset is
                    // ignored and the rest of the file is sent.
                    startPos = Convert.ToInt64(Request.Headers["Range"].Split(new char[] { '=', '-' })[1]);
                }
                //Http头:文件大小
                Response.AddHeader("Content-Length", (fileLength - startPos).ToString());
                if (startPos != 0) {
                    //Http头:文件指针
                    Response.AddHeader("Content-Range", string.Format(" bytes {0}-{1}/{2}", startPos, fileLength - 1, fileLength));
                }
                Response.AddHeader("Connection", "Keep-Alive");
                if (string.IsNullOrEmpty(_ContentType)) {
                    _ContentType = "application/octet-stream";
                }
                Response.ContentType = _ContentType;
                // The file name is UTF-8 URL-encoded so non-ASCII names survive in the header.
                Response.AddHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(_fileName, System.Text.Encoding.UTF8));
                r.BaseStream.Seek(startPos, SeekOrigin.Begin);
                // The packet count is rounded up with an extra packet. For example, 25000
                // remaining bytes gives floor(25000/10240)+1 = 3 reads (10240, 10240 and 4520
                // bytes). When the length is an exact multiple, the last read returns zero bytes.
                int maxCount = (int)Math.Floor((fileLength - startPos) / (packSize * 1.0)) + 1;       //总共的包数
                for (int i = 0; i < maxCount; i++) {
                    if (Response.IsClientConnected) {
                        Response.BinaryWrite(r.ReadBytes(packSize));
                        System.Threading.Thread.Sleep(sleep);
                    } else {
                        // When the client disconnects, the counter is pushed to the limit to leave
                        // the loop, and the finally block closes the file.
                        i = maxCount;
                    }
                }
            } finally {
                r.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// 发送文件
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="fileName"></param>
        /// <param name="contentType"></param>
        public static void SendFile(string fullPath, string fileName, string contentType) {
            HttpResponse Response = HttpContext.Current.Response;
            FileStream fileStream = new FileStream(fullPath,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
            BinaryReader r = new BinaryReader(fileStream);
            if (string.IsNullOrEmpty(contentType)) {
                contentType = "application/octet-stream";
            }
            r.BaseStream.Seek(0, SeekOrigin.Begin);
            try {
                Response.Buffer = false;
                Response.ContentType = contentType;
                Response.AddHeader("Content-Length", fileStream.Length.ToString());
                // Unlike DownFile, there is no "attachment" disposition, no Range support and no
                // throttling. The whole file is written in 10 KB packets.
                Response.AddHeader("Content-Disposition", "filename=" + HttpUtility.UrlEncode(fileName, System.Text.Encoding.UTF8));

                long fileLen = fileStream.Length;
                int packSize = 1024 * 10;              //10K bytes
                // This computes the same rounded-up packet count as DownFile. For example, 25000
                // bytes gives 25000/10240+1 = 3 packets.
                int maxCount = (int)fileLen / packSize + 1;
                for (int i = 0; i < maxCount; i++) {
                    Response.BinaryWrite(r.ReadBytes(packSize));
                }
                // Response.End stops the request here, so the caller's code after SendFile does
                // not run. The finally block still closes both streams.
                Response.End();
            } finally {
                r.Close();
                fileStream.Close();
            }
        }

        /// <summary>
        /// 是否调试模式
        /// </summary>
        public static bool IsDebugging {
            get {
                return Context.IsDebuggingEnabled;
            }
        }

        /// <summary>
        /// 得到Session的自增字段
        /// </summary>
        /// <returns></returns>
        public static int GetSessAutoIncID()
        {
            // This is a per-session counter without a lock, unlike GetAppAutoIncID, which uses the
            // shared application state.
            int autoincid = Common.VarToInt(Context.Session["AutoIncID"]);
            autoincid++;
            Context.Session["AutoIncID"] = autoincid;

            return (autoincid);
        }

        /// <summary>
        /// 是否有效浏览器
        /// </summary>
        public static bool IsValidBrowser {
            get {
                // This is true when any one condition holds: the major version is below 6, the
                // browser name does not contain "IE", or the browser is not Win32. Only IE 6 or
                // later on Win32 gives false.
                return Context.Request.Browser.MajorVersion < 6 || Context.Request.Browser.Browser.ToUpper().IndexOf("IE") < 0 || !Context.Request.Browser.Win32;
            }
        }

        /// <summary>
        /// 为页面Url追加参数分隔符
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public static string VerifyPage2(string page) {
            // The separator depends on whether a query string already exists. "a.aspx" becomes
            // "a.aspx?", and "a.aspx?id=1" becomes "a.aspx?id=1&", ready for the next name=value
            // pair.
            if (page.IndexOf("?") != -1) {
                page += "&";
            } else {
                page += "?";
            }
            return page;
        }

        /// <summary>
        /// 主浏览器版本
        /// </summary>
        public static int MajorVersion {
            get {
                int majorversion = 0;
                // Non-IE browsers are reported as version 7, so version checks against this value
                // treat them like a recent IE.
                if (Common.VarToStr(Context.Request.Browser.Browser).ToLower().IndexOf("ie") >= 0) {
                    majorversion = Context.Request.Browser.MajorVersion;
                } else {
                    majorversion = 7;
                }
                return (majorversion);
            }
        }

        /// <summary>
        /// 检测浏览器
        /// </summary>
        /// <returns></returns>
        public static string CheckBrowser() {
            HttpBrowserCapabilities myBrowser = HttpContext.Current.Request.Browser;
            // The capabilities are built as an HTML fragment with <br/> line breaks for direct
            // output to a page.
            StringBuilder bc = new StringBuilder("Browser Capabilities<br/>");
            bc.AppendFormat("Type = {0}<br/>", myBrowser.Type);
            bc.AppendFormat("Name = {0}<br/>", myBrowser.Browser);
            bc.AppendFormat("Version = {0}<br/>", myBrowser.Version);
            bc.AppendFormat("Major Version  = {0}<br/>", myBrowser.MajorVersion);
            bc.AppendFormat("Minor Version = {0}<br/>", myBrowser.MinorVersion);
            bc.AppendFormat("Platform = {0}<br/>", myBrowser.Platform);
            bc.AppendFormat("Is Beta = {0}<br/>", myBrowser.Beta);
            bc.AppendFormat("Is Crawler = {0}<br/>", myBrowser.Crawler);
            bc.AppendFormat("Is AOL = {0}<br/>", myBrowser.AOL);
            bc.AppendFormat("Is Win16 = {0}<br/>", myBrowser.Win16);
            bc.AppendFormat("Is Win32 = {0}<br/>", myBrowser.Win32);
            bc.AppendFormat("Supports Frames = {0}<br/>", myBrowser.Frames);
            bc.AppendFormat("Supports Tables  = {0}<br/>", myBrowser.Tables);
            bc.AppendFormat("Supports Cookies = {0}<br/>", myBrowser.Cookies);
            bc.AppendFormat("Supports VBScript = {0}<br/>", myBrowser.VBScript);
            bc.AppendFormat("Supports JavaScript = {0}<br/>", myBrowser.EcmaScriptVersion.ToString());
            bc.AppendFormat("Supports Java Applets = {0}<br/>", myBrowser.JavaApplets);
            bc.AppendFormat("Supports ActiveX Controls = {0}<br/>", myBrowser.ActiveXControls);
            bc.AppendFormat("Supports JavaScript Version = {0}<br/>", myBrowser["JavaScriptVersion"]);
            return bc.ToString();
        }

        /// <summary>
        /// 得到应用根URI
        /// </summary>
        /// <returns></returns>
        public static string GetRootURI() {
            string uri = "";
            HttpContext current = HttpContext.Current;
            if (current != null) {
                HttpRequest request = current.Request;
                string unfc = request.Url.GetLeftPart(UriPartial.Authority);
                if (request.ApplicationPath == null || request.ApplicationPath == "/") {
                    uri = unfc;
                } else {
                    uri = unfc + request.ApplicationPath;
                }
            }
            return uri;
        }

        /// <summary>
        /// Url解密KEY值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string DecryptKey(string key) {
            // URL decoding turns '+' into a space, so spaces are turned back into '+' before
            // decryption. This recovers the text that EncryptKey produced.
            return Decrypt(HttpUtility.UrlDecode(key).Replace(' ', '+'), "12345679");
        }


        /// <summary>
        /// 增加在线数
        /// </summary>
        public static void AddOnlineCount() {
            WebSoftGlobal.Application.Lock();
            // The direct (int) cast requires "count" to have been set; WebSoftGlobal.Init sets it
            // to 0.
            WebSoftGlobal.Application["count"] = ((int)WebSoftGlobal.Application["count"]) + 1;
            WebSoftGlobal.Application.UnLock();
        }

        /// <summary>
        /// 删除在线数
        /// </summary>
        /// <param name="session"></param>
        public static void DelOnlineCount(HttpSessionState session) {
            // The count is decremented only when the ending session holds items and the count is
            // above 1. Otherwise it is reset to 0. For example, a count of 1 becomes 0, and a
            // count of 5 with an empty session also becomes 0.
            if (session.Count > 0 && Common.VarToInt(WebSoftGlobal.Application["count"]) > 1) {
                WebSoftGlobal.Application.Lock();
                WebSoftGlobal.Application["count"] = ((int)WebSoftGlobal.Application["count"]) - 1;
                WebSoftGlobal.Application.UnLock();
            } else {
                WebSoftGlobal.Application.Lock();
                WebSoftGlobal.Application["count"] = 0;
                WebSoftGlobal.Application.UnLock();
            }
        }

        /// <summary>
        /// 得到在线数
        /// </summary>
        /// <returns></returns>
        public static int GetOnlineCount() {
            // This unboxes directly, so it relies on WebSoftGlobal.Init having stored an int under
            // "count".
            return (int)WebSoftGlobal.Application["count"];
        }

        //无数据传回的响应
        private static string NoUpdateResponse = "\r\n<isnet.webui.webgrid><action>NoUpdate</action><tblName></tblName><isRootTable>True</isRootTable><status\r\n>Ok</status><footerString><![CDATA[]]></footerString><clientScripts><![CDATA[]]></clientScripts><clientActions\r\n><![CDATA[||IS||]]></clientActions></isnet.webui.webgrid>\r\n";

        // 开始请求
        public static void BeginRequest(object sender, EventArgs e) {
            HttpRequest req = HttpContext.Current.Request;
            // Resource handler requests and posted-file requests are left untouched.
            if (req.Url.AbsolutePath.EndsWith(".axd")) {
                return;
            }
            if (req.QueryString["PostedFile"] == "true") {
                return;
            }
            // The writer is swapped only when both flags are "true" and the grid request mentions
            // UpdateRow.
            if (req["__FLYPOSTBACK"] == "true" && req["__HACKWEBGRID"] == "true") {
                string gridRequest = req["WebGridRequest"];
                if (!string.IsNullOrEmpty(gridRequest)) {
                    if (gridRequest.Contains("UpdateRow")) {
                        //这里是修改（无数据）保存构造
                        StringBuilder sb = new StringBuilder();
                        TextWriter writer = new StringWriter(sb);
                        // The buffer, the original Output writer and the reflected field are
                        // stored in Items, so EndRequest can detect the swap and undo it for the
                        // same request.
                        HttpContext.Current.Items["Content"] = sb;
                        HttpContext.Current.Items["Output"] = HttpContext.Current.Response.Output;
                        FieldInfo fi = HttpContext.Current.Response.GetType().GetField("_writer", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        HttpContext.Current.Items["Field"] = fi;
                        // Replacing the response's internal _writer field sends all page output
                        // into the StringBuilder instead of to the client.
                        fi.SetValue(HttpContext.Current.Response, writer);
                    }
                }
            }
        }

        private static string ReplaceEmpty(System.Text.RegularExpressions.Match m) {
            return "<htmlRow><![CDATA[]]></htmlRow>";
        }

        // 结束请求
        public static void EndRequest(object sender, EventArgs e) {
            // Items["Content"] is a StringBuilder only when BeginRequest swapped the writer. The
            // original writer is restored first, so the fixed reply reaches the client. The
            // buffered page output is never written.
            if (HttpContext.Current.Items["Content"] is StringBuilder) {
                (HttpContext.Current.Items["Field"] as FieldInfo).SetValue(HttpContext.Current.Response, HttpContext.Current.Items["Output"]);
                HttpContext.Current.Response.Write(SysUtil.NoUpdateResponse);
            }
        }

        public static bool IsFirefox() {
            // The check is a case-insensitive substring match on the user agent.
            return HttpContext.Current.Request.UserAgent.ToLower().Contains("firefox");
        }

    }
}
