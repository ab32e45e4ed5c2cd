/*
 * Answers app requests sent over WCF as XML or as JSON. Each request carries a key, and the key
 * must decrypt to the decimal length of the request text before anything else runs. A few
 * functions are answered here from web.config or the upgrade-package folder, and everything else
 * is forwarded to APPServ.GetAPPXML. The JSON path converts the request to XML and forwards it. It
 * then turns the XML reply back into JSON, padding single-row tables so they stay arrays, and runs
 * follow-up VIP card and cash-return steps that may replace the JSON. Other methods handle file
 * and picture uploads, download of the newest upgrade package, and switching the per-request DbOpr
 * through GetConnString and BeginReq, plus GZip helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.IO;
using System.Linq;
using System.ServiceModel.Activation;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Text;
using System.Xml;
using Quanerel.Core;
using ElleRio;
using ElleRio.APP;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using MireLio.BLL.APP;
using MireLio.BLL.Shop;
using MireLio.Common;
using MireLio.Contract.IAPPService;
using Newtonsoft.Json;
namespace MireLio.Realize.APPService
{
    /// <summary>
    /// Allowed lets the service run under ASP.NET compatibility, which the HttpContext.Current and
    /// Session lookups in GetConnString and BeginReq rely on. Without it HttpContext.Current is
    /// null: GetConnString then uses an empty customer database name, and BeginReq fails inside its
    /// empty catch.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class  APPWCFService :  IAPPWCFService
    {
        /// <summary>
        /// Ignores its argument and always returns the same fixed text.
        /// </summary>
        public string Test2(Teee tt)
        {
            return "tst123123";
        }
        /// <summary>
        /// Returns a fixed sample object with constant key and RequestXML values.
        /// </summary>
        public Teee Test()
        {
            return new Teee {  key = "123123", RequestXML = "123fadsf" };
        }
        /// <summary>
        /// Produces the XML reply as a UTF-8 stream. The key is first checked against the request
        /// length, for example a 40-character RequestXML needs a key that decrypts to "40". The
        /// request is then matched in order against the built-in functions, and any request that
        /// matches none of them is passed to APPServ.GetAPPXML. Every failure inside the try
        /// becomes a status 101 reply, so callers always get a Result document back.
        /// </summary>
        public Stream GetAPPXML(string RequestXML, string CustomerId, string key)
        {
            // Every branch below assigns this, so the empty start value is never what gets
            // returned.
            string ResultXML = "";
            try
            {
                // The key is decrypted with a fixed passphrase. A key that cannot be decrypted
                // throws, and the outer catch turns that into the status 101 reply.
                string tt = Quanerel.Core.StreamUtil.Decrypt(key, "12345679");

                // Compares text, not numbers: the length is turned into a string and must equal
                // the decrypted key exactly. A null RequestXML throws here and ends as status 101
                // with the exception message.
                if (RequestXML.Length.ToString() != tt)
                {
                    // Status 104 stops all processing, so no built-in function or forwarded call
                    // runs on a bad key.
                    ResultXML = "<Result><status>104</status><msg>密匙错误！</msg></Result>";                    
                }
                else if (RequestXML == "<Request><Func>IsCityPlatForm</Func></Request>")
                {
                    //判断config文件里面是否有;
                    if (Quanerel.Core.BaseUtil.VarToStr(System.Configuration.ConfigurationManager.AppSettings["CityPlatForm"]).ToLower() == "true")
                    {
                        // The CityPlatForm setting is lower-cased before the comparison, so "True"
                        // or "TRUE" also select status 0, and any other value gives status 1.
                        ResultXML = "<Result><status>0</status><msg>城市平台</msg></Result>";
                    }
                    else
                    {
                        ResultXML = "<Result><status>1</status><msg>非城市平台</msg></Result>";
                    }
                }
                else if (RequestXML == "<Request><Func>IsSAAS</Func></Request>")
                {
                    // Unlike CityPlatForm, SAAS is compared case-sensitively with "true", so
                    // "True" or a missing key gives status 1.
                    if(System.Configuration.ConfigurationManager.AppSettings["SAAS"]== "true")
                    {
                        ResultXML = "<Result><status>0</status><msg>SAAS 模式</msg></Result>";
                    }
                    else
                    {
                        ResultXML = "<Result><status>1</status><msg>非SAAS 模式</msg></Result>";
                    }
                }
                else if (RequestXML.Length < 100 && RequestXML.IndexOf("<Func>IsExistCustId</Func>") > 0)
                {
                    //长度超过100一定不是这种请求
                    XmlDocument myDocument = new XmlDocument();
                    // Malformed XML throws XmlException here, which becomes status 101.
                    myDocument.LoadXml(RequestXML);
                    // Takes the first custId element anywhere in the document; element names are
                    // case-sensitive, so CustId would not be found and the reply is status 130.
                    XmlNode CustIdNode = myDocument.SelectSingleNode("//custId");
                    if (CustIdNode != null)
                    {
                        // Only the element's text is passed on; status 0 means the customer exists
                        // and status 1 means it does not.
                        if(BaseInfoServ.IsExistCustId(CustIdNode.InnerText))
                        {
                            ResultXML = "<Result><status>0</status><msg>该客户存在</msg></Result>";
                        }
                        else
                        {
                            ResultXML = "<Result><status>1</status><msg>该客户不存在</msg></Result>";
                        }
                    }
                    else
                    {
                        ResultXML = "<Result><status>130</status><msg>缺少参数:custId。</msg></Result>";
                    }
                }
                else if (RequestXML.Length < 100 && RequestXML.IndexOf("<Func>GetVersion</Func>") > 0)
                {
                    //长度超过100一定不是这种请求
                    if(System.Configuration.ConfigurationManager.AppSettings["AndroidposUpgradePackDir"] != null)
                    {
                        // If the configured folder does not exist, GetFiles throws and the reply
                        // becomes status 101.
                        var directoryInfo = new DirectoryInfo(System.Configuration.ConfigurationManager.AppSettings["AndroidposUpgradePackDir"]);
                        // Every file in the folder is taken, whatever its extension, and each one
                        // is read as an APK below.
                        FileInfo[] files = directoryInfo.GetFiles();
                        if (files.Length != 0)
                        {
                            if (files.Length == 1)
                            {
                                // With exactly one package, its version is returned without being
                                // parsed as a number.
                                ApkUtil.Reader tt1 = new ApkUtil.Reader();
                                ApkUtil.ApkInfo file1Info = tt1.GetApkInfo(files[0].FullName);
                                // Dots are removed, so a VersionCode of 2.3.1 is reported as 231.
                                string ttt1 = file1Info.VersionCode.Replace(".", "");
                                ResultXML = "<Result><status>0</status><msg>OK</msg><data>" + ttt1.ToString() + "</data></Result>";
                            }
                            else
                            {
                                ApkUtil.Reader tt1 = new ApkUtil.Reader();
                                int maxVersion = 0;
                                // Each file's dot-free version is parsed and the largest is kept.
                                // Because the digits are joined, 1.2.10 becomes 1210 and beats
                                // 1.3.0, which becomes 130.
                                for (int i = 0; i < files.Length; i++)
                                {
                                    ApkUtil.ApkInfo file1Info = tt1.GetApkInfo(files[i].FullName);
                                    int ttt1 = 0;
                                    // A version that is not numeric once the dots are removed
                                    // fails TryParse and counts as 0, so it can never be the
                                    // maximum.
                                    int.TryParse(file1Info.VersionCode.Replace(".", ""), out ttt1);
                                    if (maxVersion < ttt1)
                                    {
                                        maxVersion = ttt1;
                                    }
                                }
                                // Zero means no file gave a positive version, which is reported as
                                // status 7 and not as a version.
                                if (maxVersion > 0)
                                {
                                    ResultXML = "<Result><status>0</status><msg>OK</msg><data>" + maxVersion.ToString() + "</data></Result>";
                                }
                                else
                                {
                                    ResultXML = "<Result><status>7</status><msg>获取升级包失败。</msg></Result>";
                                }
                            }
                        }
                        else if (files.Length == 0)
                        {
                            // Status 8 means the folder exists but holds no files.
                            ResultXML = "<Result><status>8</status><msg>不存在升级包。</msg></Result>";
                        }
                    }
                    else
                    {
                        // Status 9 means the AndroidposUpgradePackDir setting is missing from
                        // web.config.
                        ResultXML = "<Result><status>9</status><msg>配置文件不存在AndroidposUpgradePackDir节点。</msg></Result>";
                    }
                }
                else if (RequestXML == "<Request><Func>GetSocketServerPost</Func></Request>")
                {
                    // Stays 0 unless a port is parsed, and 0 is what selects the failure reply
                    // below.
                    int port = 0;
                    try
                    {
                        string[] tt1 = System.Configuration.ConfigurationManager.AppSettings["WebSocketServerIpAddress"].ToString().Replace("ws://", "").Split(':');

                        // With no port in the address, the last piece is the host name, TryParse
                        // fails and port stays 0.
                        int.TryParse(tt1[tt1.Length - 1], out port);
                    }
                    catch(Exception)
                    {

                    }                                      
                    // Any value that is not a positive integer, including a swallowed exception,
                    // gives status 1.
                    if (port>0)
                    {
                        ResultXML = "<Result><status>0</status><msg>OK</msg><data>" + port.ToString() + "</data></Result>";
                    }
                    else
                    {
                        ResultXML = "<Result><status>1</status><msg>获取端口失败</msg></Result>";
                    }
                }
                else
                {
                    // All other requests go to the business layer along with CustomerId, and its
                    // XML is returned unchanged.
                    ResultXML = APPServ.GetAPPXML(RequestXML, CustomerId);

                }

            }
            catch (Exception ex)
            {
                // Any exception from the key check, XML parsing, folder access or APPServ ends
                // here, and the exception message is placed in the msg element.
                ResultXML = "<Result><status>101</status><msg>" + ex.Message + "</msg></Result>";
            }
            //设置返回类型，否则，A模块会显示乱码
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/xml; charset=utf-8";
            // The reply string is encoded as UTF-8 to match the charset declared just above.
            return new MemoryStream(Encoding.UTF8.GetBytes(ResultXML));
        }
        public string GetGZIPXML(string RequestXML, string CustomerId, string key)
        {
            return "Compress(GetAPPXML(RequestXML,CustomerId, key))";
        }

        /// <summary>
        /// The JSON counterpart of GetAPPXML. The key is checked against the length of RequestJson
        /// itself, and the JSON is then converted to XML so the same exact-string checks and the
        /// same forwarding apply. A forwarded XML reply is parsed, single-row tables are padded so
        /// they serialize as arrays, and it is turned into JSON. After a successful reply, the
        /// hooks below may rewrite that JSON or post VIP rebates.
        /// </summary>
        public Stream GetAPPJson(string RequestJson, string CustomerId, string key)
        {

            // Holds the XML form of the request; for example {"Request":{"Func":"IsSAAS"}} becomes
            // <Request><Func>IsSAAS</Func></Request>.
            string RequestXML = "";
            // Holds the raw XML reply from APPServ. The follow-up hooks look for
            // <status>0</status> in it, not in the JSON.
            string RequestXML1 = "";
            string ResultJson = "";

            try
            {
                string tt = Quanerel.Core.StreamUtil.Decrypt(key, "12345679");

                // The length is that of the JSON text as sent, not of the XML it converts to.
                if (RequestJson.Length.ToString() != tt)
                {
                    ResultJson = "{\"Result\":{\"status\":\"104\",\"msg\":\"密匙错误！\"}}";
                }
                else
                {

                    // DeserializeXmlNode needs a single top-level property to act as the root.
                    // Malformed JSON throws a reader exception, which the catch maps to status
                    // 102.
                    RequestXML = JsonConvert.DeserializeXmlNode(RequestJson).OuterXml;

                    // Matches only when the converted XML is exactly this string, so any extra
                    // property in the request sends it down the forwarded path.
                    if (RequestXML == "<Request><Func>IsSAAS</Func></Request>")
                    {
                        if (System.Configuration.ConfigurationManager.AppSettings["SAAS"] == "true")
                        {
                            ResultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"SAAS 模式\"}}";
                        }
                        else
                        {
                            ResultJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"非SAAS 模式\"}}";
                        }
                    }
                    else if (RequestXML == "<Request><Func>IsCityPlatForm</Func></Request>")
                    {                    
                        //判断config文件里面是否有;
                        if (Quanerel.Core.BaseUtil.VarToStr(System.Configuration.ConfigurationManager.AppSettings["CityPlatForm"]).ToLower() == "true")
                        {
                            ResultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"城市平台\"}}";
                        }
                        else
                        {
                            ResultJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"非城市平台\"}}";
                        }
                    }
                    else if (RequestXML.Length < 100 && RequestXML.IndexOf("<Func>IsExistCustId</Func>") > 0)
                    {
                        //长度超过100一定不是这种请求
                        XmlDocument myDocument = new XmlDocument();
                        myDocument.LoadXml(RequestXML);
                        // Finds the first custId element anywhere in the converted document.
                        XmlNode CustIdNode = myDocument.SelectSingleNode("//custId");
                        if (CustIdNode != null)
                        {
                            if (BaseInfoServ.IsExistCustId(CustIdNode.InnerText))
                            {
                                ResultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"该客户存在。\"}}";
                            }
                            else
                            {
                                ResultJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"该客户不存在。\"}}";
                            }
                        }
                        else
                        {
                            ResultJson = "{\"Result\":{\"status\":\"130\",\"msg\":\"缺少参数:custId。\"}}";
                        }
                    }
                    else if (RequestXML.Length < 100 && RequestXML.IndexOf("<Func>GetVersion</Func>") > 0)
                    {
                        //长度超过100一定不是这种请求
                        if (System.Configuration.ConfigurationManager.AppSettings["AndroidposUpgradePackDir"] != null)
                        {
                            var directoryInfo = new DirectoryInfo(System.Configuration.ConfigurationManager.AppSettings["AndroidposUpgradePackDir"]);
                            // Files are handled as in GetAPPXML, with every file read as an APK
                            // and the version digits joined after removing dots.
                            FileInfo[] files = directoryInfo.GetFiles();
                            if (files.Length != 0)
                            {
                                if (files.Length == 1)
                                {
                                    ApkUtil.Reader tt1 = new ApkUtil.Reader();
                                    ApkUtil.ApkInfo file1Info = tt1.GetApkInfo(files[0].FullName);
                                    // The single-package version is returned as text without
                                    // parsing, so a non-numeric code is still reported.
                                    string ttt1 = file1Info.VersionCode.Replace(".", "");
                                    ResultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"OK\",\"data\":\"" + ttt1.ToString() + "\"}}";
                                }
                                else
                                {
                                    ApkUtil.Reader tt1 = new ApkUtil.Reader();
                                    int maxVersion = 0;
                                    for (int i = 0; i < files.Length; i++)
                                    {
                                        ApkUtil.ApkInfo file1Info = tt1.GetApkInfo(files[i].FullName);
                                        int ttt1 = 0;
                                        // A file whose version fails to parse counts as 0.
                                        int.TryParse(file1Info.VersionCode.Replace(".", ""), out ttt1);
                                        if (maxVersion < ttt1)
                                        {
                                            maxVersion = ttt1;
                                        }
                                    }
                                    if (maxVersion > 0)
                                    {
                                        ResultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"OK\",\"data\":\"" + maxVersion.ToString() + "\"}}";
                                    }
                                    else
                                    {
                                        ResultJson = "{\"Result\":{\"status\":\"7\",\"msg\":\"获取升级包失败。\"}}";
                                    }
                                }
                            }
                            else if (files.Length == 0)
                            {
                                ResultJson = "{\"Result\":{\"status\":\"8\",\"msg\":\"不存在升级包。\"}}";
                            }
                        }
                        else
                        {
                            ResultJson = "{\"Result\":{\"status\":\"9\",\"msg\":\"配置文件不存在AndroidposUpgradePackDir节点。\"}}";
                        }
                    }
                    else if (RequestXML == "<Request><Func>GetSocketServerPost</Func></Request>")
                    {
                        int port = 0;
                        try
                        {
                            string[] tt1 = System.Configuration.ConfigurationManager.AppSettings["WebSocketServerIpAddress"].ToString().Replace("ws://", "").Split(':');

                            int.TryParse(tt1[tt1.Length - 1], out port);
                        }
                        catch(Exception)
                        {

                        }
                       
                        if (port > 0)
                        {
                            ResultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"OK\",\"data\":\"" + port.ToString() + "\"}}";
                        }
                        else
                        {
                            ResultJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"获取端口失败\"}}";
                        }
                    }
                    else
                    {
                        // Forwards to the business layer. The XML reply is kept in RequestXML1 for
                        // the status checks done by the hooks.
                        RequestXML1 = APPServ.GetAPPXML(RequestXML, CustomerId);
                        XmlDocument xmlDoc = new XmlDocument();
                        // A reply that is not well-formed XML throws here and becomes status 101.
                        xmlDoc.LoadXml(RequestXML1);
                        
                        //判断如果只有一个row给他添加空节点:特殊处理，配合安卓，安卓根据标签名解析
                        if (xmlDoc.SelectNodes("//table/row").Count == 1)
                        {
                            // For example <table><row><Id>1</Id></row></table> is serialized as
                            // "row":[{"Id":"1"},null], and the ",null]" replacement below leaves
                            // "row":[{"Id":"1"}].
                            xmlDoc.SelectSingleNode("//table").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            //解决床铺接口无Bedtable时[table_1/row]竟会报错：System.ArgumentNullException: Value cannot be null. Parameter name: value  本来是空的应该不返回null
                            if (xmlDoc.SelectNodes("//table_1/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_1").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_2/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_2").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_3/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_3").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_4/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_4").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_5/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_5").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_6/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_6").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            // The replacement runs over the whole JSON text, so it removes the
                            // null left by every padded table in one pass.
                            ResultJson = JsonConvert.SerializeXmlNode(xmlDoc).Replace(",null]", "]");

                        }
                        else if (xmlDoc.SelectNodes("//table_1/row").Count == 1)
                        {
                            // SelectSingleNode takes the first table_1 element in the document, so
                            // only that one receives the padding row.
                            xmlDoc.SelectSingleNode("//table_1").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            //解决床铺接口无Bedtable时[table_1/row]竟会报错：System.ArgumentNullException: Value cannot be null. Parameter name: value  本来是空的应该不返回null
                            if (xmlDoc.SelectNodes("//table_2/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_2").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_3/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_3").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_4/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_4").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_5/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_5").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_6/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_6").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            ResultJson = JsonConvert.SerializeXmlNode(xmlDoc).Replace(",null]", "]");
                        }
                        else if (xmlDoc.SelectNodes("//table_2/row").Count == 1)
                        {
                            xmlDoc.SelectSingleNode("//table_2").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            if (xmlDoc.SelectNodes("//table_3/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_3").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_4/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_4").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_5/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_5").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_6/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_6").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            // Same pattern from table_2 onward; table and table_1 are known not to
                            // have exactly one row here.
                            ResultJson = JsonConvert.SerializeXmlNode(xmlDoc).Replace(",null]", "]");
                        }
                        else if (xmlDoc.SelectNodes("//table_3/row").Count == 1)
                        {
                            xmlDoc.SelectSingleNode("//table_3").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            if (xmlDoc.SelectNodes("//table_4/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_4").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_5/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_5").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_6/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_6").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            ResultJson = JsonConvert.SerializeXmlNode(xmlDoc).Replace(",null]", "]");
                        }
                        else if (xmlDoc.SelectNodes("//table_4/row").Count == 1)
                        {
                            xmlDoc.SelectSingleNode("//table_4").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            if (xmlDoc.SelectNodes("//table_5/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_5").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmlDoc.SelectNodes("//table_6/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_6").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            ResultJson = JsonConvert.SerializeXmlNode(xmlDoc).Replace(",null]", "]");
                        }
                        else if (xmlDoc.SelectNodes("//table_5/row").Count == 1)
                        {
                            xmlDoc.SelectSingleNode("//table_5").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            if (xmlDoc.SelectNodes("//table_6/row").Count == 1)
                            {
                                xmlDoc.SelectSingleNode("//table_6").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            ResultJson = JsonConvert.SerializeXmlNode(xmlDoc).Replace(",null]", "]");
                        }
                        else if (xmlDoc.SelectNodes("//table_6/row").Count == 1)
                        {
                            xmlDoc.SelectSingleNode("//table_6").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                            // Only table_6 has a single row, so only it is padded before the null
                            // is stripped.
                            ResultJson = JsonConvert.SerializeXmlNode(xmlDoc).Replace(",null]", "]");
                        }
                        else
                        {
                            // No table from table to table_6 has exactly one row, so nothing was
                            // added and no null stripping is needed.
                            ResultJson = JsonConvert.SerializeXmlNode(xmlDoc);
                        }

                        //OpenVipCard添加开卡有积分返现 openVipCard，此处用于兼容已下载apk客户端，新下载请直接调用微信H5
                        if (!string.IsNullOrEmpty(RequestXML) && RequestXML.Contains("<Func>OpenVipCard</Func>") && !string.IsNullOrEmpty(RequestXML1) && RequestXML1.Contains("<status>0</status>"))
                        {
                            // Flag 0 reads the card details from the original request and opens
                            // the card only when the request's PaidFlag is 1.
                            VipOpenCardByPaidFlag(RequestJson, "0", ref ResultJson);
                        }

                        //微信H5：付费及时开卡         openVipCard完成后再处理业务逻辑，由于其它Func比较耗时，不能先处理业务逻辑再开卡，以免会员等级不正确
                        //安卓的openVipCard和openNoneMatterCard是一个接口，判断标志区分
                        if (!string.IsNullOrEmpty(RequestXML) && RequestXML.Contains("<Func>OpenNoneMatterCard</Func>") && !string.IsNullOrEmpty(RequestXML1) && RequestXML1.Contains("<status>0</status>"))
                        {
                            // Flag 1 reads the card row from the reply JSON, which is why it must
                            // run after the padding above.
                            VipOpenCardByPaidFlag(RequestJson, "1", ref ResultJson);
                        }

                        //安卓服务器端判断是否上传成功：安卓是否付费成功要根据UploadPaidVip结果来判断，flag=1：付费成功 
                        if (!string.IsNullOrEmpty(RequestXML) && RequestXML.Contains("<Func>UploadPaidVip</Func>") && !string.IsNullOrEmpty(RequestXML1) && RequestXML1.Contains("<status>0</status>"))
                        {
                            // Flag 2 also reads the request but opens the card without checking
                            // PaidFlag.
                            VipOpenCardByPaidFlag(RequestJson, "2", ref ResultJson);
                        }

                        //会员积分返现。
                        if (!string.IsNullOrEmpty(RequestXML) && RequestXML.Contains("<Func>InsertRetailEntity</Func>") && !string.IsNullOrEmpty(RequestXML1) && RequestXML1.Contains("<status>0</status>"))
                        {
                            // Computes the rebate for the saved retail sheet and replaces
                            // ResultJson with the rebate amounts.
                            VipCostReturnCash(RequestJson, ref ResultJson);
                        }

                        //微信H5处理 自提订单确认收货送积分 2018-07-30
                        if(!string.IsNullOrEmpty(RequestXML) && RequestXML.IndexOf("<Func>updateOnDeliveryStatus</Func>", StringComparison.CurrentCultureIgnoreCase) > 0 
                            && RequestXML1.IndexOf("<status>0</status>", StringComparison.CurrentCultureIgnoreCase) > 0 
                            && RequestXML.IndexOf("<Status>3</Status>", StringComparison.CurrentCultureIgnoreCase) > 0)
                        {
                            // Type 0 finds the retail sheet through the delivery note; the
                            // response JSON is not changed.
                            WxVipCostReturnCash(RequestJson, "0");
                        }

                        
                        //门店 己提核销订单返积分
                        if (!string.IsNullOrEmpty(RequestXML) && RequestXML1.IndexOf("<status>0</status>", StringComparison.CurrentCultureIgnoreCase) > 0 && RequestXML.IndexOf("<Func>InsertRetailPayInfoByPick</Func>", StringComparison.CurrentCultureIgnoreCase) > 0)
                        {
                            // Type 1 finds the retail sheet through the online order number; the
                            // response JSON is not changed.
                            WxVipCostReturnCash(RequestJson, "1");
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                // Only a message that starts with this phrase, as JSON reader errors do, maps to
                // status 102; every other exception maps to status 101.
                if (ex.Message.IndexOf("Unexpected character encountered") == 0)
                {
                    ResultJson = "{\"Result\":{\"status\":\"102\",\"msg\":\"Json格式解析错误。\"}}";
                }
                else
                {
                    // Double quotes in the message become single quotes so they do not end the
                    // hand-built JSON string value early.
                    ResultJson = "{\"Result\":{\"status\":\"101\",\"msg\":\"" + ex.Message.Replace("\"", "'") + "\"}}";
                }
            }
            //设置返回类型，否则，A模块会显示乱码
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=utf-8";
            return new MemoryStream(Encoding.UTF8.GetBytes(ResultJson));
        }

        /// <summary>
        /// Opens or upgrades a VIP card after a successful reply and puts the resulting amounts
        /// into ResultJson. Flags 0 and 2 take VipId, VipClsId, BranchId and OperId from the
        /// request JSON, while flag 1 takes them from the first row of the reply JSON.
        /// BaseInfoServ.VipOpenCardByPaidFlag fills the five values through ref parameters. Any
        /// early return or exception leaves ResultJson exactly as the caller passed it.
        /// </summary>
        private void VipOpenCardByPaidFlag(string RequestJson, string status, ref string ResultJson)
        {
            try
            {
                //staus： 0 openVipCard快速开卡   1：openNoneMatterCard 开卡
                if (status == "0" || status == "2")
                {
                    // A missing request or VipId ends the step silently, and the caller's reply
                    // stays unchanged.
                    if (string.IsNullOrEmpty(RequestJson))
                        return;
                    OpenVipCardEntityRequest openVipCardEntity = JsonConvert.DeserializeObject<OpenVipCardEntityRequest>(RequestJson);
                    if (openVipCardEntity == null || openVipCardEntity.Request == null || string.IsNullOrEmpty(openVipCardEntity.Request.VipId))
                        return;
                    // Flag 0 needs PaidFlag 1 in the request; flag 2 skips that check.
                    if (openVipCardEntity.Request.PaidFlag == "1" || status == "2")//status=2是上传付费才开卡
                    {
                        // The open date is today's date in yyyy-MM-dd form, not a date taken from
                        // the request.
                        string today = DateTime.Now.ToString("yyyy-MM-dd");
                        double vipReturnAmt = 0;
                        double vipFinalAmt = 0;
                        double VipReturnIntegral = 0;
                        double vipFinalIntegral = 0;
                        string vipGiftTicketIds = "";
                        //积分返现规则直接在这里处理，如果开卡金额从前台传，需要改报文格式
                        VipMEntity vipMEntity = new VipMEntity
                        {
                            Id = openVipCardEntity.Request.VipId,
                            VipClsId = openVipCardEntity.Request.VipClsId,
                            BranchId = openVipCardEntity.Request.BranchId
                        };
                        // The ref arguments start at zero or empty, and the service writes the
                        // cash return, final balance, points and gift ticket ids into them.
                        BaseInfoServ.VipOpenCardByPaidFlag(vipMEntity, openVipCardEntity.Request.OperId, today, ref vipReturnAmt, ref vipFinalAmt, ref VipReturnIntegral, ref vipFinalIntegral, ref vipGiftTicketIds);
                        //本身调用的是快速开卡OpenVipCard,支持根据第三方开卡获取积分和金额，所以打印开卡凭证所用的类也得变化，
                        OpenCardResult openCardResult = new OpenCardResult
                        {
                            status = "0",
                            msg = status == "0" ? "开卡成功" : "升级成功",
                            VipReturnAmt = vipReturnAmt,
                            VipFinalAmt = vipFinalAmt,
                            VipReturnIntegral = VipReturnIntegral,
                            VipFinalIntegral = vipFinalIntegral,
                            VipGiftTicketIds = vipGiftTicketIds
                        };
                        OpenVipCardResultEntity openVipCardResultEntity = new OpenVipCardResultEntity
                        {
                            Result = openCardResult
                        };
                        // The whole reply is replaced by this new object, so any fields the
                        // business layer returned are dropped.
                        ResultJson = JsonConvert.SerializeObject(openVipCardResultEntity);
                    }
                }
                else if (status == "1")
                {                    
                    //openNoneMatterCard展彩开卡不根据第三方开卡获取金额和积分，前台传过来的金额积分都无效，此处处理并再返回去
                    if (string.IsNullOrEmpty(ResultJson))
                        return;
                    // ResultJson is already padded here, so a one-row table arrives as a JSON
                    // array and can be read as a row list.
                    OpenNoneMatterCardEntityResult openNoneMatterCardEntityResult = JsonConvert.DeserializeObject<OpenNoneMatterCardEntityResult>(ResultJson);
                    // Any missing level, an empty row list or a row without Id ends the step and
                    // leaves the reply untouched.
                    if (openNoneMatterCardEntityResult == null || openNoneMatterCardEntityResult.Result == null || openNoneMatterCardEntityResult.Result.table == null || openNoneMatterCardEntityResult.Result.table.row == null || openNoneMatterCardEntityResult.Result.table.row.Count < 1 || string.IsNullOrEmpty(openNoneMatterCardEntityResult.Result.table.row[0].Id))
                        return;
                    if (openNoneMatterCardEntityResult.Result.table.row[0].PaidFlag == "1")
                    {
                        string today = DateTime.Now.ToString("yyyy-MM-dd");
                        // OperId comes from the reply row, unlike flags 0 and 2, which read it
                        // from the request.
                        string operId = openNoneMatterCardEntityResult.Result.table.row[0].OperId;
                        double vipReturnAmt = 0;
                        double vipFinalAmt = 0;
                        double VipReturnIntegral = 0;
                        double vipFinalIntegral = 0;
                        string vipGiftTicketIds = "";
                        //积分返现规则直接在这里处理，如果开卡金额从前台传，需要改报文格式
                        VipMEntity vipMEntity = new VipMEntity
                        {
                            Id = openNoneMatterCardEntityResult.Result.table.row[0].Id,
                            VipClsId = openNoneMatterCardEntityResult.Result.table.row[0].VipClsId,
                            BranchId = openNoneMatterCardEntityResult.Result.table.row[0].BranchId
                        };
                        // Called in the same way as the request-based branch, with today's date
                        // and zeroed ref values.
                        BaseInfoServ.VipOpenCardByPaidFlag(vipMEntity, operId, today, ref vipReturnAmt, ref vipFinalAmt, ref VipReturnIntegral, ref vipFinalIntegral, ref vipGiftTicketIds);
                        //返回结果为Json 格式
                        openNoneMatterCardEntityResult.Result.table.row[0].VipReturnAmt = vipReturnAmt;
                        openNoneMatterCardEntityResult.Result.table.row[0].VipFinalAmt = vipFinalAmt;
                        openNoneMatterCardEntityResult.Result.table.row[0].VipReturnIntegral = VipReturnIntegral;
                        openNoneMatterCardEntityResult.Result.table.row[0].VipFinalIntegral = vipFinalIntegral;
                        openNoneMatterCardEntityResult.Result.table.row[0].VipGiftTicketIds = vipGiftTicketIds;
                        ResultJson = JsonConvert.SerializeObject(openNoneMatterCardEntityResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the client still receives whatever ResultJson held
                // before the failure.
                LogConfig.LogHelper.SetErrorLogAsync(ex);
            }
        }

        /// <summary>
        /// Computes the VIP rebate for a saved retail sheet. It reads RetailEntry.row from the
        /// request, where row is a single object, and requires both Id and VipId.
        /// ShopSheetServ.VipCostReturnCash fills four amounts through ref parameters. The reply is
        /// then replaced with a status 0 result that carries those amounts.
        /// </summary>
        private void VipCostReturnCash(string RequestJson, ref string ResultJson)
        {
            try
            {
                if (string.IsNullOrEmpty(RequestJson))
                    return;
                RetailVipCostReturnCashRequest RetailVipCostReturnCashRequest = JsonConvert.DeserializeObject<RetailVipCostReturnCashRequest>(RequestJson);
                // Any missing level, Id or VipId returns at once and leaves the reply from the
                // business layer as it is.
                if (RetailVipCostReturnCashRequest == null || RetailVipCostReturnCashRequest.Request == null ||
                    RetailVipCostReturnCashRequest.Request.RetailEntry == null || RetailVipCostReturnCashRequest.Request.RetailEntry.row == null ||
                    string.IsNullOrEmpty(RetailVipCostReturnCashRequest.Request.RetailEntry.row.Id) ||
                    string.IsNullOrEmpty(RetailVipCostReturnCashRequest.Request.RetailEntry.row.VipId))
                    return;

                double rebateAmt = 0;//消费金额抵现
                double rebateIntegral = 0;//消费积分抵现
                double finalAmt = 0;//会员卡金额
                double finalIntegral = 0;//会员卡积分

                //获取会员积分返现规则，计算抵现金额
                RetailEntity retailEntity = new RetailEntity
                {
                    Id = RetailVipCostReturnCashRequest.Request.RetailEntry.row.Id,
                    VipId = RetailVipCostReturnCashRequest.Request.RetailEntry.row.VipId,
                    OperId = RetailVipCostReturnCashRequest.Request.RetailEntry.row.OperId,
                    OperDate = RetailVipCostReturnCashRequest.Request.RetailEntry.row.OperDate,
                    BranchId = RetailVipCostReturnCashRequest.Request.RetailEntry.row.BranchId,
                    DutyTime = DateTime.Now
                };

                // DutyTime is the server's current time, while OperDate and OperId come from the
                // request row.
                ShopSheetServ.VipCostReturnCash(retailEntity, ref rebateAmt, ref rebateIntegral, ref finalAmt, ref finalIntegral);

                //返回结果为Json 格式
                VipCostReturnResult VipCostReturnResult = new VipCostReturnResult
                {
                    status = "0",
                    msg = "保存数据成功",
                    RebateAmt = rebateAmt,
                    RebateIntegral = rebateIntegral,
                    FinalAmt = finalAmt,
                    FinalIntegral = finalIntegral
                };
                // This replaces the whole reply, so the client sees only the rebate result and not
                // the fields the business layer returned.
                ResultJson = JsonConvert.SerializeObject(VipCostReturnResult);
                
            }
            catch (Exception ex)
            {
                // On failure only a log entry is written, and the reply JSON stays as it was.
                LogConfig.LogHelper.SetErrorLogAsync(ex);
            }
        }


        /// <summary>
        /// 微信H5，自提订单确认收货送积分/门店己提核销订单送积分
        /// </summary>
        /// <param name="RequestJson"></param>
        /// <param name="type"></param>
        private void WxVipCostReturnCash(string RequestJson,string type)//0:自提订单确认收货送积分 ，1： 门店己提核销订单返积分
        {
            try
            {
                if (string.IsNullOrEmpty(RequestJson))
                    return;

                // Holds the delivery note id for type 0 and the online order number otherwise.
                string SheetId = string.Empty;//0:配送单id,1线上订单id 
                string sql = string.Empty;
                DataTable sqlObj = null;

                WXOrderVipCostReturnCashRequest WXOrderVipCostReturnCashRequest = JsonConvert.DeserializeObject<WXOrderVipCostReturnCashRequest>(RequestJson);
                if (type == "0")
                {
                    // RTSheetId must also be present for type 0, although only SheetId goes into
                    // the query.
                    if (WXOrderVipCostReturnCashRequest == null || WXOrderVipCostReturnCashRequest.Request == null ||
                        string.IsNullOrEmpty(WXOrderVipCostReturnCashRequest.Request.SheetId) || string.IsNullOrEmpty(WXOrderVipCostReturnCashRequest.Request.RTSheetId))
                        return;
                    SheetId = WXOrderVipCostReturnCashRequest.Request.SheetId;
                     // Single quotes are doubled before the id is placed in the SQL literal, so
                     // ab'c becomes 'ab''c'.
                     sql = string.Format(@"select  a.VoucherId as RetailId,a.BranchId,a.OperId2 as operId,a.OperDate2 as OperDate,b.VipId 
                                                            from  DeliveryNote a
                                                            left join Retail b on a.VoucherId=b.Id
                                                            where a.id='{0}'", SheetId.Replace("'", "''"));
                }
                else
                {
                    if (WXOrderVipCostReturnCashRequest == null || WXOrderVipCostReturnCashRequest.Request == null ||
                        string.IsNullOrEmpty(WXOrderVipCostReturnCashRequest.Request.O2oOrderno))
                        return;
                    SheetId = WXOrderVipCostReturnCashRequest.Request.O2oOrderno;
                    // The inner join returns no row when the retail sheet has no RetailIndent
                    // record, and the method then returns.
                    sql = string.Format(@"select  a.VoucherId as RetailId,a.BranchId,a.OperId as operId,a.OperDate as OperDate,b.VipId 
                                                        from  Retail b
                                                         inner join RetailIndent a on a.VoucherId=b.Id
                                                              where b.O2oOrderno='{0}'", SheetId.Replace("'", "''"));
                }
                
                    
                //根据O2Sheetid获取DeliveryNote中的VoucheId零售单Id及会员Id，还得订单编号，头程是KO 自提订单
                sqlObj = APPServ.GetRetailInfoBySQL(sql);

                // No matching row means there is nothing to post a rebate for.
                if (sqlObj==null || sqlObj.Rows.Count<1)
                    return;

                // DataRow lookups by name are case-insensitive, which is why OperId finds the
                // column aliased as operId.
                string retailId = BaseUtil.VarToStr(sqlObj.Rows[0]["RetailId"], "");
                string vipId = BaseUtil.VarToStr(sqlObj.Rows[0]["VipId"], "");
                string operId = BaseUtil.VarToStr(sqlObj.Rows[0]["OperId"], "");
                string operDate = BaseUtil.VarToStr(sqlObj.Rows[0]["OperDate"], "");
                string branchId = BaseUtil.VarToStr(sqlObj.Rows[0]["BranchId"], "");

                // Type 0 uses a left join, so a delivery note without a retail sheet yields an
                // empty RetailId or VipId and stops here.
                if (string.IsNullOrEmpty(retailId) || string.IsNullOrEmpty(vipId))
                    return ;

                double rebateAmt = 0;//消费金额抵现
                double rebateIntegral = 0;//消费积分抵现
                double finalAmt = 0;//会员卡金额
                double finalIntegral = 0;//会员卡积分

                //获取会员积分返现规则，计算抵现金额
                RetailEntity retailEntity = new RetailEntity
                {
                    Id = retailId,
                    VipId = vipId,
                    OperId = operId,
                    OperDate = string.IsNullOrEmpty(operDate)? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"):operDate,
                    BranchId = branchId,
                    DutyTime = DateTime.Now
                };

                // The ref outputs are never read, so the caller's JSON does not show this rebate.
                ShopSheetServ.VipCostReturnCash(retailEntity, ref rebateAmt, ref rebateIntegral, ref finalAmt, ref finalIntegral);
               
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
            }
        }

        /// <summary>
        /// 遍历线路：底层接口，更新导购抓拍信息
        /// </summary>
        /// <param name="event"></param>
        /// <returns></returns>
        public string GetPassengerInfo(PassengerFlowEntity @event)
        {
            if (@event==null || string.IsNullOrEmpty(@event.person_id))
                return "{\"Result\":{\"status\":\"0\",\"msg\":\"参数为空。\"}}";

            try
            {
                string obj = JsonConvert.SerializeObject(@event);

                //有vipid的用户才存储
                if (@event.customer != null && !string.IsNullOrEmpty(@event.customer.person_id))
                {
                    PhotoGraphEntity photoGraphEntity = new PhotoGraphEntity();
                    // face_id goes to PhotoGraphId, the event's person_id to FaceId, and shop_name
                    // is used as BranchId.
                    photoGraphEntity.PhotoGraphId = @event.face_id;
                    photoGraphEntity.FaceId = @event.person_id;
                    photoGraphEntity.BranchId = @event.shop_name;
                    photoGraphEntity.OperDate = BaseUtil.VarToDate(@event.capture_at).ToString("yyyy-MM-dd");
                    photoGraphEntity.Gender = @event.gender;
                    photoGraphEntity.Age = @event.age;
                    // Formatting the capture time to whole seconds and converting it back drops
                    // any fraction of a second before storage.
                    photoGraphEntity.PhotographDate = BaseUtil.VarToDate(BaseUtil.VarToDate(@event.capture_at).ToString("yyyy-MM-dd HH:mm:ss"));
                    //判断是否当天已存储(当天已存不再存)
                    bool bIsExistsTodayPassengerInfo = APPServ.IsExistsTodayPassengerInfo(photoGraphEntity);
                    
                    // The message is sent only when a new record was inserted, so a repeat capture
                    // on the same day sends nothing.
                    if (!bIsExistsTodayPassengerInfo)
                    {
                        bool bFlag = APPServ.InsertPassengerInfo(photoGraphEntity);
                        if (bFlag)
                        {
                            APPServ.SendVipPassengerMessage(photoGraphEntity);//发短信
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and the method still falls through to the status 1 reply.
                LogConfig.LogHelper.SetErrorLogAsync(ex);
            }
            return "{\"Result\":{\"status\":\"1\",\"msg\":\"参数不为空。\"}}";
        }

        /// <summary>
        /// 上传文件，暂时用
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool UpLoad(Stream stream,string fileName)
        {
            try
            {
                string virpath = System.Web.Hosting.HostingEnvironment.MapPath("~/") + @"Log\";
                string filePath = GetPathInFolder(virpath, fileName);

                byte[] buffer = new byte[1024];
                using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    int l = 0;
                    do
                    {
                        // The stream is copied in 1024-byte blocks. The last Read returns 0,
                        // writes nothing and ends the loop.
                        l = stream.Read(buffer, 0, buffer.Length);
                        fs.Write(buffer, 0, l);
                    }
                    while (l > 0);//读写操作
                }
                return true;                
            }
            catch(Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                return false;
            }
        }

        /// <summary>
        /// 上传文件，用于大文件文件传输
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        public string UpLoadFileInfo(CustomFileInfo fileInfo)
        {
            string virpath = "";
            try
            {
                 virpath = System.Web.Hosting.HostingEnvironment.MapPath("~/") + @"Log\";
                FileStream fStm = new FileStream(GetPathInFolder(virpath, fileInfo.Name), FileMode.OpenOrCreate);
                long offset = fileInfo.OffSet;
                BinaryWriter writer = new BinaryWriter(fStm, Encoding.UTF8);
                // The offset is cast to Int32, so it only works for positions up to
                // Int32.MaxValue; a larger value wraps negative and Seek throws.
                writer.Seek((Int32)offset, SeekOrigin.Begin);
                writer.Write(fileInfo.SendByte);
                // After the write, the passed object holds the current file length and its byte
                // buffer is cleared.
                fileInfo.OffSet = fStm.Length;
                fileInfo.SendByte = null;
                writer.Close();
                fStm.Close();
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw;
            }
            return virpath;
        }
        
        /// <summary>
        /// 上传商品图片
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="fileName"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public bool UpLoadPic(Stream stream, string fileName, string itemId)
        {
            string address = "";
            // Only a picture is saved in the web-served Upload folder.
            if (Array.IndexOf(new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }, Path.GetExtension(fileName).ToLower()) < 0)
            {
                return false;
            }
            try
            {
                string virpath = System.Web.Hosting.HostingEnvironment.MapPath("~/") + @"Upload\";
                // Names that resolve outside the Upload folder throw here and end as a logged
                // false.
                address = GetPathInFolder(virpath, fileName);
                byte[] buffer = new byte[1024];
                //写入
                using (FileStream fs = new FileStream(address, FileMode.Create, FileAccess.Write))
                {
                    int l = 0;
                    do
                    {
                        l = stream.Read(buffer, 0, buffer.Length);
                        fs.Write(buffer, 0, l);
                    }
                    while (l > 0);//读写操作
                }

                //写完后，再把图片放到数据库中去
                if (System.IO.File.Exists(address))
                {
                    // The file is read back from disk so that exactly the bytes written are stored
                    // with the item.
                    using (FileStream fs = System.IO.File.OpenRead(address))
                    {
                        // The length is cast to int, so the whole file is read into a single
                        // array.
                        int ll = (int)fs.Length;//获得文件长度 
                        string aaa = address;
                        byte[] img = new byte[ll];
                        fs.Read(img, 0, ll);

                        // Cuts the path down to the part from \Upload\ onward, so a full path
                        // ending in \Upload\a.png is stored as \Upload\a.png.
                        if (aaa.IndexOf("\\Upload\\") > 0)
                        {
                            aaa = aaa.Substring(aaa.IndexOf("\\Upload\\"));
                        }
                        APPServ.SaveItemPic(itemId, aaa, img);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                return false;
            }
        }

        /// <summary>
        /// Resolves fileName against folder and returns the full path only if it still lies under
        /// that folder. For example ..\web.config resolves to the parent directory, fails the
        /// prefix test and throws ArgumentException. Both callers pass a folder ending in a
        /// backslash, so a sibling folder such as Log2 does not pass the prefix test for Log.
        /// </summary>
        private static string GetPathInFolder(string folder, string fileName)
        {
            string baseDir = Path.GetFullPath(folder);
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, fileName));
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("文件名无效。", "fileName");
            }
            return fullPath;
        }

        /// <summary>
        /// Runs the JSON dispatch against fixed inputs and returns the JSON text directly, without
        /// a stream or response headers. ResultJson serves as both the request to match and the
        /// result. With the values set here, neither JSON comparison matches and RequestXML is a
        /// short GetVersion request, so the upgrade-folder branch is the one that runs.
        /// </summary>
        public string yyceshi()
        {
            string RequestXML = "<Request><Func>GetVersion</Func><custId>0105</custId></Request>";
            string RequestXML1 = "";
            string ResultJson = "{\"Request\":{\"Func\":\"GetRetailBranch\"}}";
            try
            {
                if (ResultJson == "{\"Request\":{\"Func\":\"IsSAAS\"}}")
                {
                    if (System.Configuration.ConfigurationManager.AppSettings["SAAS"] == "true")
                    {
                        ResultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"SAAS 模式\"}}";
                    }
                    else
                    {
                        ResultJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"非SAAS 模式\"}}";
                    }
                }
                else if (ResultJson == "{\"Request\":{\"Func\":\"GetSocketServerPost\"}}")
                {
                    int port = 0;
                    try
                    {
                        string socketAddress = System.Configuration.ConfigurationManager.AppSettings["WebSocketServerIpAddress"].ToString();
                        int.TryParse(socketAddress.Substring(socketAddress.LastIndexOf(":") + 1), out port);
                    }
                    catch (Exception)
                    {

                    }
                    if (port > 0)
                    {
                        ResultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"OK\",\"data\":\"" + port.ToString() + "\"}}";
                    }
                    else
                    {
                        ResultJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"获取端口失败\"}}";
                    }
                }
                else if (RequestXML == "<Request><Func>IsCityPlatForm</Func></Request>")
                {
                    if (Quanerel.Core.BaseUtil.VarToStr(System.Configuration.ConfigurationManager.AppSettings["CityPlatForm"]).ToLower() == "true")
                    {
                        ResultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"城市平台\"}}";
                    }
                    else
                    {
                        ResultJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"非城市平台\"}}";
                    }
                }
                else if (RequestXML.Length < 100 && RequestXML.IndexOf("<Func>IsExistCustId</Func>") > 0)
                {
                    XmlDocument myDocument = new XmlDocument();
                    myDocument.LoadXml(RequestXML);
                    XmlNode CustIdNode = myDocument.SelectSingleNode("//custId");
                    if (CustIdNode != null)
                    {
                        if (BaseInfoServ.IsExistCustId(CustIdNode.InnerText))
                        {
                            ResultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"该客户存在。\"}}";
                        }
                        else
                        {
                            ResultJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"该客户不存在。\"}}";
                        }
                    }
                    else
                    {
                        ResultJson = "{\"Result\":{\"status\":\"130\",\"msg\":\"缺少参数:custId。\"}}";
                    }
                }
                else if (RequestXML.Length < 100 && RequestXML.IndexOf("<Func>GetVersion</Func>") > 0)
                {
                    if (System.Configuration.ConfigurationManager.AppSettings["AndroidposUpgradePackDir"] != null)
                    {
                        var directoryInfo = new DirectoryInfo(System.Configuration.ConfigurationManager.AppSettings["AndroidposUpgradePackDir"]);
                        FileInfo[] files = directoryInfo.GetFiles();
                        if (files.Length != 0)
                        {
                            if (files.Length == 1)
                            {
                                // A single package's version has its dots removed and is returned
                                // without parsing.
                                string ttt1 = new ApkUtil.Reader().GetApkInfo(files[0].FullName).VersionCode.Replace(".", "");
                                ResultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"OK\",\"data\":\"" + ttt1.ToString() + "\"}}";
                            }
                            else
                            {
                                ApkUtil.Reader tt1 = new ApkUtil.Reader();
                                int maxVersion = 0;
                                for (int i = 0; i < files.Length; i++)
                                {
                                    ApkUtil.ApkInfo file1Info = tt1.GetApkInfo(files[i].FullName);
                                    int ttt1 = 0;
                                    // Unparsable versions count as 0, as in the service methods.
                                    int.TryParse(file1Info.VersionCode.Replace(".", ""), out ttt1);
                                    if (maxVersion < ttt1)
                                    {
                                        maxVersion = ttt1;
                                    }
                                }
                                if (maxVersion > 0)
                                {
                                    ResultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"OK\",\"data\":\"" + maxVersion.ToString() + "\"}}";
                                }
                                else
                                {
                                    ResultJson = "{\"Result\":{\"status\":\"7\",\"msg\":\"获取升级包失败。\"}}";
                                }
                            }
                        }
                        else if (files.Length == 0)
                        {
                            ResultJson = "{\"Result\":{\"status\":\"8\",\"msg\":\"不存在升级包。\"}}";
                        }
                    }
                    else
                    {
                        ResultJson = "{\"Result\":{\"status\":\"9\",\"msg\":\"配置文件不存在AndroidposUpgradePackDir节点。\"}}";
                    }
                }
                else
                {
                    // A fixed sample reply with one row in table and one in table_1, which
                    // exercises the padding branch below.
                    RequestXML1 = "<Result><status>0</status><msg>OK</msg><MaxFlowId>68</MaxFlowId><table><row><Id>PX00011704270009</Id><BranchId> </BranchId><AffixAmt>0.00</AffixAmt><ApproveDate>2017-04-27T09:30:17.190</ApproveDate><ApproveFlag>1</ApproveFlag><ApproveOper>9001</ApproveOper><BeginDate>2017-04-27T00:00:00</BeginDate><BeginTime>0000</BeginTime><BranchFlag>0</BranchFlag><Discount>0.0000</Discount><EffectFlag>0</EffectFlag><EndDate>2017-04-27T00:00:00</EndDate><EndTime>2359</EndTime><FoldedFlag>0</FoldedFlag><MultiplicateFlag>0</MultiplicateFlag><OperBranchId>00</OperBranchId><OperDate>2017-04-27T09:30:11.600</OperDate><OperId>9001</OperId><PeriodFlag>0</PeriodFlag><PresentFlag>0</PresentFlag><ProfitAmt>0.00</ProfitAmt><ProfitType>0</ProfitType><PromotionAmtFlag>0</PromotionAmtFlag><PromotionFlag>0</PromotionFlag><PromotionWay>0</PromotionWay><ShresholdAmt>0.00</ShresholdAmt><SuitePrice>0.00</SuitePrice><Type>PX</Type><VipClsId> </VipClsId><VipDiscountFlag>0</VipDiscountFlag><WeekdayFlag>0</WeekdayFlag><WeekdayStr>1111111</WeekdayStr><WholeFlag>1</WholeFlag><Memo /><PromotionModel>2</PromotionModel><GiftValidDays>0</GiftValidDays><PromotionFun>7</PromotionFun></row></table><table_1><row><SheetId>PX00011704270009</SheetId><ItemId>A30002</ItemId><ApportionPrice>0.00</ApportionPrice><BrandId /><Discount>0.0000</Discount><EffectFlag>0</EffectFlag><Flag>1</Flag><FlowId>10</FlowId><ItemClsId /><OverAlllimitQty>0.000</OverAlllimitQty><PromotionFlag>0</PromotionFlag><PromotionPrice>53.00</PromotionPrice><ReferPurchasePrice>0.00</ReferPurchasePrice><ReferReatailPrice>0.00</ReferReatailPrice><Sequence>0</Sequence><ThresholdQty>3.000</ThresholdQty><limitQty>0.000</limitQty></row></table_1></Result>";
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(RequestXML1);
                    // Only table, table_1 and table_2 are checked here, unlike the six-table chain
                    // in GetAPPJson.
                    if (xmlDoc.SelectNodes("//table/row").Count == 1)
                    {
                        xmlDoc.SelectSingleNode("//table").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                        if (xmlDoc.SelectNodes("//table_1/row").Count == 1)
                        {
                            xmlDoc.SelectSingleNode("//table_1").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                        }
                        if (xmlDoc.SelectNodes("//table_2/row").Count == 1)
                        {
                            xmlDoc.SelectSingleNode("//table_2").AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, "row", ""));
                        }
                        ResultJson = JsonConvert.SerializeXmlNode(xmlDoc).Replace(",null]", "]");
                    }
                    else
                    {
                        ResultJson = JsonConvert.SerializeXmlNode(xmlDoc);
                    }
                    ResultJson = JsonConvert.SerializeXmlNode(xmlDoc);
                }
            }
            catch (Exception ex)
            {
                // Same error mapping as GetAPPJson: JSON reader errors give 102 and all others
                // give 101, with quotes swapped.
                if (ex.Message.IndexOf("Unexpected character encountered") == 0)
                {
                    ResultJson = "{\"Result\":{\"status\":\"102\",\"msg\":\"Json格式解析错误。\"}}";
                }
                else
                {
                    ResultJson = "{\"Result\":{\"status\":\"101\",\"msg\":\"" + ex.Message.Replace("\"", "'") + "\"}}";
                }
            }
            return ResultJson;
        }
        /// <summary>
        /// 获取android升级包
        /// </summary>
        /// <param name="RequestStr"></param>
        /// <returns></returns>
        public Stream GetInfo(string RequestStr)
        {
            FileStream fs = null;
            string fileName = "";

            try
            {
                if (RequestStr == "GetAndroidAPK" && System.Configuration.ConfigurationManager.AppSettings["AndroidposUpgradePackDir"] != null)
                {
                    var directoryInfo = new DirectoryInfo(System.Configuration.ConfigurationManager.AppSettings["AndroidposUpgradePackDir"]);
                    FileInfo[] files = directoryInfo.GetFiles(); 

                    if (files.Length != 0)
                    {
                        if (files.Length == 1)
                        {
                            // A single file is opened without reading its APK version.
                            fs = File.OpenRead(files[0].FullName);
                            fileName = files[0].Name;
                        }
                        else
                        {
                            ApkUtil.Reader tt1 = new ApkUtil.Reader();
                            int maxVersion = 0;
                            // Stays -1 unless some file has a positive version, and -1 means no
                            // stream is opened.
                            int maxVersionNum = -1;
                            for (int i = 0; i < files.Length; i++)
                            {
                                ApkUtil.ApkInfo file1Info = tt1.GetApkInfo(files[i].FullName);
                                int ttt1 = 0;
                                int.TryParse(file1Info.VersionCode.Replace(".", ""), out ttt1);
                                // The strict comparison keeps the first file found when two share
                                // the highest version.
                                if (maxVersion < ttt1)
                                {
                                    maxVersion = ttt1;
                                    maxVersionNum = i;
                                }
                            }
                            if (maxVersionNum >= 0)
                            {
                               fs =  File.OpenRead(files[maxVersionNum].FullName);
                                fileName = files[maxVersionNum].Name;
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
                // Any error from the folder, APK reading or opening the file leaves no stream and
                // an empty name.
                fs = null;
                fileName = "";
            }

            // The header is set even when no file was found, with an empty file name.
            WebOperationContext.Current.OutgoingResponse.Headers.Set("content-disposition", "attachment;filename=" + fileName);

            return fs;
        }
        /// <summary>
        /// 切换客户数据库
        /// </summary>
        /// <returns></returns>
        public bool ChangeDB(string CustomerId)
        {
            string custDbName = "";
            if (!string.IsNullOrEmpty(CustomerId))
            {
                custDbName = "pelmera_"+CustomerId;                
            }
            try
            {
                BeginReq(custDbName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Builds the connection string from the ConnectionString setting and returns an empty
        /// string when that setting is empty. The database name is replaced with the session's
        /// CUST_DB_NAME, which is empty when there is no HttpContext or session. The replacement
        /// happens before DecryConnString runs with isChangeTsetDB.
        /// </summary>
        public static string GetConnString(bool isChangeTsetDB = true)
        {
            //这个配置项必须存在，否则会报很奇怪的错误。
            string sConnStr = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];

            if (StrUtil.IsEmpty(sConnStr)) return "";
            //替换Web.Config中的当前访问客户数据库连接字符串中的数据库名称。
            //2014-04-21挂接应用Session["CUST_DB_NAME"];
            System.Web.HttpContext contex = System.Web.HttpContext.Current;
            // Both a missing context and a missing session give an empty database name instead of
            // throwing.
            string sCustDbName = BaseUtil.VarToStr(contex == null || contex.Session == null ? "" : contex.Session["CUST_DB_NAME"]);
            return ZalvoRa.Core.FileOperUtil.DecryConnString(Quanerel.Core.BaseUtil.ReplaceDbNameInConnStr(sConnStr, sCustDbName), isChangeTsetDB);
        }

        /// <summary>
        /// 每次在BeginRequest中操作，这样可以在用ExecScalar和ExecNoQuery的时候，动态生成条码
        /// </summary>
        public static void BeginReq(string custDbName = "")
        {
            // Passes false, so DecryConnString is called with isChangeTsetDB off before the
            // customer database name is put in.
            string sConnStr = GetConnString(false);

            //用web.config里的key="Kind" value="MIS" 来区分，DbOpr使用默认的连接字符串所指定的数据库服务器
            string sKind = "";
            // Kind is handed to DbOpr together with the connection string; a missing key gives
            // null.
            sKind = System.Configuration.ConfigurationSettings.AppSettings["Kind"];

            try
            {
                // custDbName replaces whatever database name GetConnString left in the string.
                string sConnSqlServer = Quanerel.Core.BaseUtil.ReplaceDbNameInConnStr(sConnStr, custDbName);

                // HttpContext.Items lives for one request only, so this DbOpr applies to the
                // current call. Without an HttpContext this throws, and the empty catch below
                // swallows the error.
                System.Web.HttpContext.Current.Items["DbOpr"] = new DbOpr(sConnSqlServer, sKind);
            }
            catch (Exception)
            {
            }
        }
        #region  GZIP压缩解压缩

        /// <summary>
        /// GZip-compresses a byte array in memory.
        /// </summary>
        public byte[] Compress(byte[] inputBytes)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                // leaveOpen is true so that closing the GZip stream does not close outStream,
                // which is still read afterwards.
                using (GZipStream tinyStream = new GZipStream(outStream, CompressionMode.Compress, true))
                {
                    tinyStream.Write(inputBytes, 0, inputBytes.Length);
                    // Closing writes the final compressed block and the GZip footer; reading the
                    // array before this would give incomplete data.
                    tinyStream.Close();
                    return outStream.ToArray();
                }
            }
        }


        /// <summary>
        ///  解压缩
        /// </summary>
        /// <param name="inputBytes"></param>
        /// <returns></returns>
        public byte[] Decompress(byte[] inputBytes)
        {
            using (MemoryStream inputStream = new MemoryStream(inputBytes))
            {
                using (MemoryStream outStream = new MemoryStream())
                {
                    using (GZipStream tinyStream = new GZipStream(inputStream, CompressionMode.Decompress))
                    {
                        // 针对大文件分批写入的问题
                        tinyStream.CopyTo(outStream);
                        tinyStream.Close();
                        return outStream.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Text is turned into bytes with Encoding.Default, the machine's code page on .NET
        /// Framework, then compressed and Base64-encoded. Characters that code page cannot hold do
        /// not survive the round trip.
        /// </summary>
        public string Compress(string input)
        {
            byte[] inputBytes = Encoding.Default.GetBytes(input);
            return Convert.ToBase64String(Compress(inputBytes));
        }

        /// <summary>
        /// The reverse of the string Compress: Base64 decoding, then decompression, then
        /// Encoding.Default. Only text produced with the same encoding comes back unchanged.
        /// </summary>
        public string Decompress(string input)
        {
            byte[] inputBytes = Convert.FromBase64String(input);
            byte[] outputBytes = Decompress(inputBytes);
            return Encoding.Default.GetString(outputBytes);
        }
        #endregion

        /// <summary>
        /// Has the same status, msg and data fields as the Result object in the hand-built JSON
        /// replies.
        /// </summary>
        public class Result
        {
            public string status { get; set; }
            public string msg { get; set; }
            public string data { get; set; }
        }
        /// <summary>
        /// A named group of settings, each stored as a name and value pair.
        /// </summary>
        public class AndroidInfo
        {
            public string Name { get; set; }
            public List<AndroidSetting> Settings { get; set; }
        }
        public class AndroidSetting
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }
    }
}
