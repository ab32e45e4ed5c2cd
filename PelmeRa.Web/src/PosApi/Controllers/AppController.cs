/*
 * Exposes a Web API controller that point-of-sale and app clients call to run back-office
 * functions, upload files and download the newest Android upgrade package. GetAPPXML and
 * GetAPPJson dispatch in the same way. The caller's key is decrypted with RequestKey and must
 * equal the request's character count. A few functions (city-platform and SAAS flags, customer
 * existence, upgrade version, socket port) are answered from configuration or the file system, and
 * every other request goes to APPServ.GetAPPXML. GetAPPJson also converts the XML answer to JSON,
 * forces single-row tables into arrays, and lets the private VIP rebate helpers rewrite the
 * response for some successful functions. Every upload action resolves its target through
 * GetPathInFolder under the site's Log or Upload folder.
 */
using Quanerel.Core;
using ElleRio;
using ElleRio.APP;
using ElleRio.Api;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using MireLio.BLL.APP;
using MireLio.BLL.Shop;
using MireLio.Common;
using LogConfig;
using System.Web;
using PelmeRa.Bll;
using System.Xml;
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using PelmeRa.Web.PosApi.Framework;
using System.Xml.Serialization;
using Newtonsoft.Json;
namespace PelmeRa.Web.PosApi.Controllers
{
    /// <summary>
    /// Keeps no per-request fields besides the RequestKey constant; each action reads
    /// configuration, HttpContext or the static service classes directly, so actions do not depend
    /// on one another's call order.
    /// </summary>
    public class AppController : ApiController
    {
        /// <summary>
        /// Passed as the second argument to StreamUtil.Decrypt in GetAPPXML and GetAPPJson. Both
        /// methods expect the decrypted caller key to be the decimal length of the request text.
        /// </summary>
        private const string RequestKey = "12345679";

        /// <summary>
        /// Runs the same branch chain as GetAPPJson on fixed literals instead of request input, and
        /// does no key check. With the literals as written, RequestJson matches neither JSON
        /// comparison, RequestXML is not the IsCityPlatForm text and does not contain
        /// IsExistCustId, so the GetVersion branch runs. The last branch would convert a fixed
        /// sample result XML to JSON.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage yyceshi()
        {

            string RequestXML = "<Request><Func>GetVersion</Func><custId>0105</custId></Request>";
            string resultXml = "";
            string RequestJson = "{\"Request\":{\"Func\":\"GetRetailBranch\"}}";
            try
            {
                // The first two tests compare RequestJson and the later ones compare RequestXML.
                // Editing one of the two literals therefore only changes which group of branches
                // can match.
                if (RequestJson == "{\"Request\":{\"Func\":\"IsSAAS\"}}")
                {
                    // Case-sensitive exact match on the SAAS setting. Any other value, including a
                    // missing key, produces the status 1 answer.
                    if (ConfigurationManager.AppSettings["SAAS"] == "true")
                    {
                        RequestJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"SAAS 模式\"}}";
                    }
                    else
                    {
                        RequestJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"非SAAS 模式\"}}";
                    }
                }
                else if (RequestJson == "{\"Request\":{\"Func\":\"GetSocketServerPost\"}}")
                {
                    // Stays 0 when the setting is missing or unparsable, and 0 selects the status
                    // 1 reply below.
                    int port = 0;
                    try
                    {
                        string WebSocketServerIpAddress = ConfigurationManager.AppSettings["WebSocketServerIpAddress"].ToString();
                        // Takes the text after the last colon as the port, e.g. "host:8181" gives
                        // 8181. With no colon, LastIndexOf returns -1, so the whole string is
                        // parsed and fails unless it is a bare number. A missing setting makes
                        // ToString throw, which the empty catch turns into port 0.
                        int.TryParse(WebSocketServerIpAddress.Substring(WebSocketServerIpAddress.LastIndexOf(":") + 1, WebSocketServerIpAddress.Length - WebSocketServerIpAddress.LastIndexOf(":") - 1), out port);
                    }
                    catch (Exception ex)
                    {

                    }

                    if (port > 0)
                    {
                        RequestJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"OK\",\"data\":\"" + port.ToString() + "\"}}";
                    }
                    else
                    {
                        RequestJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"获取端口失败\"}}";
                    }
                }
                else if (RequestXML == "<Request><Func>IsCityPlatForm</Func></Request>")
                {
                    // The setting is lower-cased before the comparison, so "True" and "TRUE" also
                    // select the status 0 answer.
                    if (BaseUtil.VarToStr(ConfigurationManager.AppSettings["CityPlatForm"]).ToLower() == "true")
                    {
                        RequestJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"城市平台\"}}";
                    }
                    else
                    {
                        RequestJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"非城市平台\"}}";
                    }
                }
                else if (RequestXML.Length < 100 && RequestXML.IndexOf("<Func>IsExistCustId</Func>") > 0)
                {
                    XmlDocument Xmldoc = new XmlDocument();
                    Xmldoc.LoadXml(RequestXML);
                    // The //custId path finds the element at any depth under the request. If no
                    // element is found, status 130 is returned instead of a lookup.
                    XmlNode custidnode = Xmldoc.SelectSingleNode("//custId");
                    if (custidnode != null)
                    {
                        if (BaseInfoServ.IsExistCustId(custidnode.InnerText))
                        {
                            RequestJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"该客户存在。\"}}";
                        }
                        else
                        {
                            RequestJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"该客户不存在。\"}}";
                        }
                    }
                    else
                    {
                        RequestJson = "{\"Result\":{\"status\":\"130\",\"msg\":\"缺少参数:custId。\"}}";
                    }

                }
                else if (RequestXML.Length < 100 && RequestXML.IndexOf("<Func>GetVersion</Func>") > 0)
                {
                    // A missing AndroidposUpgradePackDir setting gives status 9. A configured
                    // directory that does not exist makes GetFiles throw, and the outer catch
                    // reports that as status 101.
                    if (ConfigurationManager.AppSettings["AndroidposUpgradePackDir"] != null)
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(ConfigurationManager.AppSettings["AndroidposUpgradePackDir"]);
                        // GetFiles lists every file in the folder, so each file there is handed to
                        // the APK reader below.
                        FileInfo[] files = directoryInfo.GetFiles();
                        if (files.Length != 0)
                        {
                            if (files.Length == 1)
                            {
                                ApkUtil.ApkInfo apkInfo = new ApkUtil.Reader().GetApkInfo(files[0].FullName);
                                // With one package, the dots are removed but the text is not
                                // parsed. "1.2.3" is therefore returned as "123", and a
                                // non-numeric code passes through unchanged.
                                string version = apkInfo.VersionCode.Replace(".", "");
                                RequestJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"OK\",\"data\":\"" + version.ToString() + "\"}}";
                            }
                            else
                            {
                                // With several packages, each code is parsed after its dots are
                                // removed and the largest is kept. For example, "1.2.0" and
                                // "1.3.0" give 120 and 130, so 130 is returned. Codes that fail to
                                // parse count as 0, and if every code does, status 7 is returned.
                                int version = 0;
                                ApkUtil.Reader apkUtilRead = new ApkUtil.Reader();
                                for (int i = 0; i < files.Length; i++)
                                {
                                    ApkUtil.ApkInfo apkInfo = apkUtilRead.GetApkInfo(files[i].FullName);
                                    int aversion = 0;
                                    int.TryParse(apkInfo.VersionCode.Replace(".", ""), out aversion);
                                    if (version < aversion)
                                    {
                                        version = aversion;
                                    }
                                }
                                if (version > 0)
                                {
                                    RequestJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"OK\",\"data\":\"" + version.ToString() + "\"}}";
                                }
                                else
                                {
                                    RequestJson = "{\"Result\":{\"status\":\"7\",\"msg\":\"获取升级包失败。\"}}";
                                }

                            }
                        }
                        else if (files.Length == 0)
                        {
                            RequestJson = "{\"Result\":{\"status\":\"8\",\"msg\":\"不存在升级包。\"}}";
                        }
                    }
                    else
                    {
                        RequestJson = "{\"Result\":{\"status\":\"9\",\"msg\":\"配置文件不存在AndroidposUpgradePackDir节点。\"}}";
                    }
                }
                else
                {
                    // Fallback branch that works on a fixed sample result holding one row in table
                    // and one in table_1. It exercises the single-row padding that GetAPPJson
                    // applies to real service results.
                    resultXml = "<Result><status>0</status><msg>OK</msg><MaxFlowId>68</MaxFlowId><table><row><Id>PX00011704270009</Id><BranchId> </BranchId><AffixAmt>0.00</AffixAmt><ApproveDate>2017-04-27T09:30:17.190</ApproveDate><ApproveFlag>1</ApproveFlag><ApproveOper>9001</ApproveOper><BeginDate>2017-04-27T00:00:00</BeginDate><BeginTime>0000</BeginTime><BranchFlag>0</BranchFlag><Discount>0.0000</Discount><EffectFlag>0</EffectFlag><EndDate>2017-04-27T00:00:00</EndDate><EndTime>2359</EndTime><FoldedFlag>0</FoldedFlag><MultiplicateFlag>0</MultiplicateFlag><OperBranchId>00</OperBranchId><OperDate>2017-04-27T09:30:11.600</OperDate><OperId>9001</OperId><PeriodFlag>0</PeriodFlag><PresentFlag>0</PresentFlag><ProfitAmt>0.00</ProfitAmt><ProfitType>0</ProfitType><PromotionAmtFlag>0</PromotionAmtFlag><PromotionFlag>0</PromotionFlag><PromotionWay>0</PromotionWay><ShresholdAmt>0.00</ShresholdAmt><SuitePrice>0.00</SuitePrice><Type>PX</Type><VipClsId> </VipClsId><VipDiscountFlag>0</VipDiscountFlag><WeekdayFlag>0</WeekdayFlag><WeekdayStr>1111111</WeekdayStr><WholeFlag>1</WholeFlag><Memo /><PromotionModel>2</PromotionModel><GiftValidDays>0</GiftValidDays><PromotionFun>7</PromotionFun></row></table><table_1><row><SheetId>PX00011704270009</SheetId><ItemId>A30002</ItemId><ApportionPrice>0.00</ApportionPrice><BrandId /><Discount>0.0000</Discount><EffectFlag>0</EffectFlag><Flag>1</Flag><FlowId>10</FlowId><ItemClsId /><OverAlllimitQty>0.000</OverAlllimitQty><PromotionFlag>0</PromotionFlag><PromotionPrice>53.00</PromotionPrice><ReferPurchasePrice>0.00</ReferPurchasePrice><ReferReatailPrice>0.00</ReferReatailPrice><Sequence>0</Sequence><ThresholdQty>3.000</ThresholdQty><limitQty>0.000</limitQty></row></table_1></Result>";
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.LoadXml(resultXml);
                    // Json.NET writes a lone child element as an object but repeated elements as
                    // an array. Appending an empty row to each single-row table makes the row list
                    // serialize as an array.
                    if (xmldoc.SelectNodes("//table/row").Count == 1)
                    {
                        xmldoc.SelectSingleNode("//table").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                        if (xmldoc.SelectNodes("//table_1/row").Count == 1)
                        {
                            xmldoc.SelectSingleNode("//table_1").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                        }
                        if (xmldoc.SelectNodes("//table_2/row").Count == 1)
                        {
                            xmldoc.SelectSingleNode("//table_2").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                        }
                        // The appended empty element serializes as null, so "row":[{...},null]
                        // becomes "row":[{...}] after this Replace, leaving a one-element array.
                        RequestJson = JsonConvert.SerializeXmlNode(xmldoc).Replace(",null]", "]");
                    }
                    else
                    {
                        RequestJson = JsonConvert.SerializeXmlNode(xmldoc);
                    }
                    RequestJson = JsonConvert.SerializeXmlNode(xmldoc);
                }
            }
            catch (Exception e)
            {
                // Json.NET parse errors have messages that start with this text, and they map to
                // status 102. Any other exception gives status 101, with double quotes in its
                // message turned into single quotes so the quoted msg value is not cut short.
                if (e.Message.IndexOf("Unexpected character encountered") == 0)
                {
                    RequestJson = "{\"Result\":{\"status\":\"102\",\"msg\":\"Json格式解析错误。\"}}";
                }
                else
                {
                    RequestJson = "{\"Result\":{\"status\":\"101\",\"msg\":\"" + e.Message.Replace("\"", "'") + "\"}}";
                }
            }

            // The response always has HTTP status 200. Success or failure is carried only in the
            // status field of the JSON body.
            return new HttpResponseMessage()
            {
                Content = new StringContent(RequestJson, Encoding.GetEncoding("UTF-8"), "application/json")
            };
        }

        /// <summary>
        /// In Web API, simple-type parameters bind from the URI by default, so the request XML,
        /// customer id and key arrive as query values. The reply is XML built from the same branch
        /// chain as GetAPPJson, without the JSON padding or the rebate hooks.
        /// </summary>
        [HttpPost]
        public HttpResponseMessage GetAPPXML(string RequestXML, string CustomerId, string key)
        {
            string resultXml = "";
            try
            {
                // The key check comes first, so no branch runs until it passes. For
                // "<Request><Func>IsSAAS</Func></Request>", which is 38 characters long, the key
                // must decrypt to "38"; otherwise status 104 is returned.
                string decrypt = StreamUtil.Decrypt(key, RequestKey);
                if (RequestXML.Length.ToString() != decrypt)
                {
                    resultXml = "<Result><status>104</status><msg>密匙错误！</msg></Result>";
                }
                else if (RequestXML == "<Request><Func>IsCityPlatForm</Func></Request>")
                {
                    if (BaseUtil.VarToStr(ConfigurationManager.AppSettings["CityPlatForm"]).ToLower() == "true")
                    {
                        resultXml = "<Result><status>0</status><msg>城市平台</msg></Result>";
                    }
                    else
                    {
                        resultXml = "<Result><status>1</status><msg>非城市平台</msg></Result>";
                    }
                }
                else if (RequestXML == "<Request><Func>IsSAAS</Func></Request>")
                {
                    if (ConfigurationManager.AppSettings["SAAS"] == "true")
                    {
                        resultXml = "<Result><status>0</status><msg>SAAS 模式</msg></Result>";
                    }
                    else
                    {
                        resultXml = "<Result><status>1</status><msg>非SAAS 模式</msg></Result>";
                    }
                }
                else if (RequestXML.Length < 100 && RequestXML.IndexOf("<Func>IsExistCustId</Func>") > 0)
                {
                    XmlDocument Xmldoc = new XmlDocument();
                    Xmldoc.LoadXml(RequestXML);
                    XmlNode custidnode = Xmldoc.SelectSingleNode("//custId");
                    if (custidnode != null)
                    {
                        if (BaseInfoServ.IsExistCustId(custidnode.InnerText))
                        {
                            resultXml = "<Result><status>0</status><msg>该客户存在</msg></Result>";
                        }
                        else
                        {
                            resultXml = "<Result><status>1</status><msg>该客户不存在</msg></Result>";
                        }
                    }
                    else
                    {
                        resultXml = "<Result><status>130</status><msg>缺少参数:custId。</msg></Result>";
                    }

                }
                else if (RequestXML.Length < 100 && RequestXML.IndexOf("<Func>GetVersion</Func>") > 0)
                {
                    if (ConfigurationManager.AppSettings["AndroidposUpgradePackDir"] != null)
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(ConfigurationManager.AppSettings["AndroidposUpgradePackDir"]);
                        FileInfo[] files = directoryInfo.GetFiles();
                        if (files.Length != 0)
                        {
                            if (files.Length == 1)
                            {
                                ApkUtil.ApkInfo apkInfo = new ApkUtil.Reader().GetApkInfo(files[0].FullName);
                                string version = apkInfo.VersionCode.Replace(".", "");
                                resultXml = "<Result><status>0</status><msg>OK</msg><data>" + version.ToString() + "</data></Result>";
                            }
                            else
                            {
                                int version = 0;
                                ApkUtil.Reader apkUtilRead = new ApkUtil.Reader();
                                for (int i = 0; i < files.Length; i++)
                                {
                                    ApkUtil.ApkInfo apkInfo = apkUtilRead.GetApkInfo(files[i].FullName);
                                    int aversion = 0;
                                    int.TryParse(apkInfo.VersionCode.Replace(".", ""), out aversion);
                                    if (version < aversion)
                                    {
                                        version = aversion;
                                    }
                                }
                                if (version > 0)
                                {
                                    resultXml = "<Result><status>0</status><msg>OK</msg><data>" + version.ToString() + "</data></Result>";

                                }
                                else
                                {
                                    resultXml = "<Result><status>7</status><msg>获取升级包失败。</msg></Result>";
                                }

                            }
                        }
                        else if (files.Length == 0)
                        {
                            resultXml = "<Result><status>8</status><msg>不存在升级包。</msg></Result>";
                        }
                    }
                    else
                    {
                        resultXml = "<Result><status>9</status><msg>配置文件不存在AndroidposUpgradePackDir节点。</msg></Result>";
                    }
                }
                else if (RequestXML == "<Request><Func>GetSocketServerPost</Func></Request>")
                {
                    int port = 0;
                    try
                    {
                        string WebSocketServerIpAddress = ConfigurationManager.AppSettings["WebSocketServerIpAddress"].ToString();
                        // Port parsing identical to the other two actions. A missing or colon-free
                        // setting leaves the port at 0, which gives status 1.
                        int.TryParse(WebSocketServerIpAddress.Substring(WebSocketServerIpAddress.LastIndexOf(":") + 1, WebSocketServerIpAddress.Length - WebSocketServerIpAddress.LastIndexOf(":") - 1), out port);
                    }
                    catch (Exception ex)
                    {

                    }

                    if (port > 0)
                    {
                        resultXml = "<Result><status>0</status><msg>OK</msg><data>" + port.ToString() + "</data></Result>";
                    }
                    else
                    {
                        resultXml = "<Result><status>1</status><msg>获取端口失败</msg></Result>";
                    }
                }
                else
                {
                    // Every request not matched above is handled by APPServ with the caller's
                    // CustomerId, and its XML is returned unchanged.
                    resultXml = APPServ.GetAPPXML(RequestXML, CustomerId);
                }
            }
            catch (Exception e)
            {
                // A null RequestXML, or any exception thrown by Decrypt or APPServ, ends here as
                // status 101 carrying the exception message.
                resultXml = "<Result><status>101</status><msg>" + e.Message + "</msg></Result>";
            }
            return new HttpResponseMessage()
            {
                Content = new StringContent(resultXml, Encoding.GetEncoding("UTF-8"), "application/xml")
            };
        }
        /// <summary>
        /// The body is JSON in the RequestAll shape. RequestJson holds the function request as
        /// JSON, key is the encrypted length of RequestJson, and CustomerId is passed through to
        /// APPServ.
        /// </summary>
        [HttpPost]
        [DeflateCompression]
        public HttpResponseMessage GetAPPJson()
        {
            // Rewinds the request content stream so the following ReadAsStringAsync reads the body
            // from its first byte.
            Request.Content.ReadAsStreamAsync().Result.Seek(0, SeekOrigin.Begin);
            String postdata = Request.Content.ReadAsStringAsync().Result;
            string RequestXML = "";
            string resultXml = "";
            string resultJson = "";
            try
            {
                // An empty body deserializes to null, and reading queryobj.RequestJson then
                // throws. That exception is caught below and reported as status 101.
                var queryobj = JsonConvert.DeserializeObject<RequestAll>(postdata);
                string RequestJson = queryobj.RequestJson;
                var CustomerId = queryobj.CustomerId;
                string decrypt = StreamUtil.Decrypt(queryobj.key, RequestKey);
                // The empty-request test runs before the key comparison, so an empty RequestJson
                // always gets status 100, whatever key is sent.
                if (string.IsNullOrEmpty(RequestJson))
                {
                    resultJson = "{\"Result\":{\"status\":\"100\",\"msg\":\"请求为空！\"}}";
                }
                else if (RequestJson.Length.ToString() != decrypt)
                {
                    resultJson = "{\"Result\":{\"status\":\"104\",\"msg\":\"密匙错误！\"}}";
                }
                else
                {
                    // Converts the JSON to XML with the single root property as the root element,
                    // e.g. {"Request":{"Func":"IsSAAS"}} becomes
                    // "<Request><Func>IsSAAS</Func></Request>". JSON with several root properties
                    // throws and is reported as status 101.
                    RequestXML = JsonConvert.DeserializeXmlNode(RequestJson).OuterXml;
                    if (RequestXML == "<Request><Func>IsSAAS</Func></Request>")
                    {
                        if (ConfigurationManager.AppSettings["SAAS"] == "true")
                        {
                            resultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"SAAS 模式\"}}";
                        }
                        else
                        {
                            resultJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"非SAAS 模式\"}}";
                        }
                    }
                    else if (RequestXML == "<Request><Func>IsCityPlatForm</Func></Request>")
                    {
                        if (BaseUtil.VarToStr(ConfigurationManager.AppSettings["CityPlatForm"]).ToLower() == "true")
                        {
                            resultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"城市平台\"}}";
                        }
                        else
                        {
                            resultJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"非城市平台\"}}";
                        }
                    }
                    else if (RequestXML.Length < 100 && RequestXML.IndexOf("<Func>IsExistCustId</Func>") > 0)
                    {
                        XmlDocument Xmldoc = new XmlDocument();
                        Xmldoc.LoadXml(RequestXML);
                        XmlNode custidnode = Xmldoc.SelectSingleNode("//custId");
                        if (custidnode != null)
                        {
                            if (BaseInfoServ.IsExistCustId(custidnode.InnerText))
                            {
                                resultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"该客户存在。\"}}";
                            }
                            else
                            {
                                resultJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"该客户不存在。\"}}";
                            }
                        }
                        else
                        {
                            resultJson = "{\"Result\":{\"status\":\"130\",\"msg\":\"缺少参数:custId。\"}}";
                        }

                    }
                    else if (RequestXML.Length < 100 && RequestXML.IndexOf("<Func>GetVersion</Func>") > 0)
                    {
                        if (ConfigurationManager.AppSettings["AndroidposUpgradePackDir"] != null)
                        {
                            DirectoryInfo directoryInfo = new DirectoryInfo(ConfigurationManager.AppSettings["AndroidposUpgradePackDir"]);
                            FileInfo[] files = directoryInfo.GetFiles();
                            if (files.Length != 0)
                            {
                                if (files.Length == 1)
                                {
                                    ApkUtil.ApkInfo apkInfo = new ApkUtil.Reader().GetApkInfo(files[0].FullName);
                                    string version = apkInfo.VersionCode.Replace(".", "");
                                    resultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"OK\",\"data\":\"" + version.ToString() + "\"}}";
                                }
                                else
                                {
                                    int version = 0;
                                    ApkUtil.Reader apkUtilRead = new ApkUtil.Reader();
                                    for (int i = 0; i < files.Length; i++)
                                    {
                                        ApkUtil.ApkInfo apkInfo = apkUtilRead.GetApkInfo(files[i].FullName);
                                        int aversion = 0;
                                        int.TryParse(apkInfo.VersionCode.Replace(".", ""), out aversion);
                                        if (version < aversion)
                                        {
                                            version = aversion;
                                        }
                                    }
                                    if (version > 0)
                                    {
                                        resultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"OK\",\"data\":\"" + version.ToString() + "\"}}";
                                    }
                                    else
                                    {
                                        resultJson = "{\"Result\":{\"status\":\"7\",\"msg\":\"获取升级包失败。\"}}";
                                    }

                                }
                            }
                            else if (files.Length == 0)
                            {
                                resultJson = "{\"Result\":{\"status\":\"8\",\"msg\":\"不存在升级包。\"}}";
                            }
                        }
                        else
                        {
                            resultJson = "{\"Result\":{\"status\":\"9\",\"msg\":\"配置文件不存在AndroidposUpgradePackDir节点。\"}}";
                        }
                    }
                    else if (RequestXML == "<Request><Func>GetSocketServerPost</Func></Request>")
                    {
                        int port = 0;
                        try
                        {
                            string WebSocketServerIpAddress = ConfigurationManager.AppSettings["WebSocketServerIpAddress"].ToString();
                            int.TryParse(WebSocketServerIpAddress.Substring(WebSocketServerIpAddress.LastIndexOf(":") + 1, WebSocketServerIpAddress.Length - WebSocketServerIpAddress.LastIndexOf(":") - 1), out port);
                        }
                        catch (Exception ex)
                        {

                        }

                        if (port > 0)
                        {
                            resultJson = "{\"Result\":{\"status\":\"0\",\"msg\":\"OK\",\"data\":\"" + port.ToString() + "\"}}";
                        }
                        else
                        {
                            resultJson = "{\"Result\":{\"status\":\"1\",\"msg\":\"获取端口失败\"}}";
                        }
                    }
                    else
                    {
                        // resultXml is kept as well as the converted JSON. The hooks below test it
                        // for a status 0 element to decide whether to run.
                        resultXml = APPServ.GetAPPXML(RequestXML, CustomerId);

                        // The chain finds the first of table to table_6 that has exactly one row,
                        // then pads that table and each later table that also has one row. Tables
                        // with zero or several rows are left alone, so in effect every single-row
                        // table in that range gets an empty row before serialization.
                        XmlDocument xmldoc = new XmlDocument();
                        xmldoc.LoadXml(resultXml);
                        if (xmldoc.SelectNodes("//table/row").Count == 1)
                        {
                            xmldoc.SelectSingleNode("//table").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            if (xmldoc.SelectNodes("//table_1/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_1").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_2/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_2").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_3/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_3").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_4/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_4").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_5/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_5").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_6/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_6").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            // Removes the null that the padding row produced, leaving a
                            // one-element array. Clients and OpenNoneMatterCardEntityResult can
                            // then read row as a list even when there is only one row.
                            resultJson = JsonConvert.SerializeXmlNode(xmldoc).Replace(",null]", "]");
                        }
                        else if (xmldoc.SelectNodes("//table_1/row").Count == 1)
                        {
                            xmldoc.SelectSingleNode("//table_1").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            if (xmldoc.SelectNodes("//table_2/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_2").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_3/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_3").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_4/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_4").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_5/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_5").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_6/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_6").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            resultJson = JsonConvert.SerializeXmlNode(xmldoc).Replace(",null]", "]");
                        }
                        else if (xmldoc.SelectNodes("//table_2/row").Count == 1)
                        {
                            xmldoc.SelectSingleNode("//table_2").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            if (xmldoc.SelectNodes("//table_3/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_3").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_4/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_4").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_5/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_5").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_6/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_6").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            resultJson = JsonConvert.SerializeXmlNode(xmldoc).Replace(",null]", "]");
                        }
                        else if (xmldoc.SelectNodes("//table_3/row").Count == 1)
                        {
                            xmldoc.SelectSingleNode("//table_3").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            if (xmldoc.SelectNodes("//table_4/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_4").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_5/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_5").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_6/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_6").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            resultJson = JsonConvert.SerializeXmlNode(xmldoc).Replace(",null]", "]");
                        }
                        else if (xmldoc.SelectNodes("//table_4/row").Count == 1)
                        {
                            xmldoc.SelectSingleNode("//table_4").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            if (xmldoc.SelectNodes("//table_5/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_5").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            if (xmldoc.SelectNodes("//table_6/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_6").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            resultJson = JsonConvert.SerializeXmlNode(xmldoc).Replace(",null]", "]");
                        }
                        else if (xmldoc.SelectNodes("//table_5/row").Count == 1)
                        {
                            xmldoc.SelectSingleNode("//table_5").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            if (xmldoc.SelectNodes("//table_6/row").Count == 1)
                            {
                                xmldoc.SelectSingleNode("//table_6").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            }
                            resultJson = JsonConvert.SerializeXmlNode(xmldoc).Replace(",null]", "]");
                        }
                        else if (xmldoc.SelectNodes("//table_6/row").Count == 1)
                        {
                            xmldoc.SelectSingleNode("//table_6").AppendChild(xmldoc.CreateNode(XmlNodeType.Element, "row", ""));
                            resultJson = JsonConvert.SerializeXmlNode(xmldoc).Replace(",null]", "]");
                        }
                        else
                        {
                            // None of table to table_6 has exactly one row, so the document is
                            // serialized without padding. Tables beyond table_6 are never padded.
                            resultJson = JsonConvert.SerializeXmlNode(xmldoc);
                        }

                        // Post-processing hooks, run only after APPServ reports success. The three
                        // card functions pass their mode as "0", "1" or "2" and may replace
                        // resultJson. The rebate hook for InsertRetailEntity may replace it too.
                        // The two WxVipCostReturnCash calls only record rebates and leave
                        // resultJson unchanged.
                        if (!string.IsNullOrEmpty(RequestXML) && RequestXML.Contains("<Func>OpenVipCard</Func>") && !string.IsNullOrEmpty(resultXml) && resultXml.Contains("<status>0</status>"))
                        {
                            VipOpenCardByPaidFlag(RequestJson, "0", ref resultJson);
                        }
                        if (!string.IsNullOrEmpty(RequestXML) && RequestXML.Contains("<Func>OpenNoneMatterCard</Func>") && !string.IsNullOrEmpty(resultXml) && resultXml.Contains("<status>0</status>"))
                        {
                            VipOpenCardByPaidFlag(RequestJson, "1", ref resultJson);
                        }
                        if (!string.IsNullOrEmpty(RequestXML) && RequestXML.Contains("<Func>UploadPaidVip</Func>") && !string.IsNullOrEmpty(resultXml) && resultXml.Contains("<status>0</status>"))
                        {
                            VipOpenCardByPaidFlag(RequestJson, "2", ref resultJson);
                        }
                        // Contains is ordinal and case-sensitive, so these four tests need the
                        // function tags with exactly this casing. The two tests below ignore case.
                        if (!string.IsNullOrEmpty(RequestXML) && RequestXML.Contains("<Func>InsertRetailEntity</Func>") && !string.IsNullOrEmpty(resultXml) && resultXml.Contains("<status>0</status>"))
                        {
                            VipCostReturnCash(RequestJson, ref resultJson);
                        }
                        // Fires only for an updateOnDeliveryStatus request that contains a Status
                        // element equal to 3. A DeliveryMode of 1 selects the rebate lookup by
                        // delivery note (mode "0"); every other mode selects the lookup by online
                        // order number (mode "1").
                        if (!string.IsNullOrEmpty(RequestXML) && RequestXML.IndexOf("<Func>updateOnDeliveryStatus</Func>", StringComparison.CurrentCultureIgnoreCase) > 0 && resultXml.IndexOf("<status>0</status>", StringComparison.CurrentCultureIgnoreCase) > 0 && RequestXML.IndexOf("<Status>3</Status>", StringComparison.CurrentCultureIgnoreCase) > 0)
                        {
                            if (RequestXML.IndexOf("<DeliveryMode>1</DeliveryMode>", StringComparison.CurrentCultureIgnoreCase) > 0)
                            {
                                WxVipCostReturnCash(RequestJson, "0");
                            }
                            else
                            {
                                WxVipCostReturnCash(RequestJson, "1");
                            }
                        }
                        // A successful InsertRetailPayInfoByPick always uses the lookup by online
                        // order number.
                        if (!string.IsNullOrEmpty(RequestXML) && resultXml.IndexOf("<status>0</status>", StringComparison.CurrentCultureIgnoreCase) > 0 && RequestXML.IndexOf("<Func>InsertRetailPayInfoByPick</Func>", StringComparison.CurrentCultureIgnoreCase) > 0)
                        {
                            WxVipCostReturnCash(RequestJson, "1");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Same exception-to-status mapping as yyceshi. Parse failures of the outer body
                // and of RequestJson both surface here.
                if (e.Message.IndexOf("Unexpected character encountered") == 0)
                {
                    resultJson = "{\"Result\":{\"status\":\"102\",\"msg\":\"Json格式解析错误。\"}}";
                }
                else
                {
                    resultJson = "{\"Result\":{\"status\":\"101\",\"msg\":\"" + e.Message.Replace("\"", "'") + "\"}}";
                }
            }
            return new HttpResponseMessage()
            {
                Content = new StringContent(resultJson, Encoding.GetEncoding("UTF-8"), "application/json")
            };
        }
        #region vip开卡返利赠送
        /// <summary>
        /// Applies the paid-card rebate through BaseInfoServ.VipOpenCardByPaidFlag and rewrites
        /// ResultJson with the returned amounts. Modes "0" and "2" read the VIP from the request,
        /// and mode "1" reads it from the response. ResultJson is assigned only as the last step,
        /// so an early return or an exception (which is logged) leaves the response as it was.
        /// </summary>
        private void VipOpenCardByPaidFlag(string RequestJson, string status, ref string ResultJson)
        {
            try
            {
                if (status == "0" || status == "2")
                {
                    if (string.IsNullOrEmpty(RequestJson))
                    {
                        return;
                    }
                    var requestmodel = JsonConvert.DeserializeObject<OpenVipCardEntityRequest>(RequestJson);
                    if (requestmodel == null || requestmodel.Request == null || string.IsNullOrEmpty(requestmodel.Request.VipId))
                    {
                        return;
                    }
                    // Mode "0" (OpenVipCard) applies the rebate only when the request's PaidFlag
                    // is "1". Mode "2" (UploadPaidVip) always applies it once a VipId is present.
                    if (requestmodel.Request.PaidFlag == "1" || status == "2")
                    {
                        // Only the date part is passed, e.g. "yyyy-MM-dd" formatting yields a
                        // value such as 2024-05-01 with no time.
                        string OperDate = DateTime.Now.ToString("yyyy-MM-dd");
                        Double VipReturnAmt = 0;
                        Double VipFinalAmt = 0, VipReturnIntegral = 0, VipFinalIntegral = 0;
                        string VipGiftTicketIds = "";
                        // The five ref values start at zero or empty and are filled by the service
                        // call. Whatever they hold after the call is copied into the response.
                        BaseInfoServ.VipOpenCardByPaidFlag(new ElleRio.BaseInfo.VipMEntity()
                        {
                            Id = requestmodel.Request.VipId,
                            VipClsId = requestmodel.Request.VipClsId,
                            BranchId = requestmodel.Request.BranchId
                        }, requestmodel.Request.OperId, OperDate, ref VipReturnAmt, ref VipFinalAmt, ref VipReturnIntegral, ref VipFinalIntegral, ref VipGiftTicketIds);
                        //修改返回结果
                        ElleRio.APP.OpenCardResult resultobj = new OpenCardResult()
                        {
                            status = "0",
                            msg = status == "0" ? "开卡成功" : "升级成功",
                            VipReturnAmt = VipReturnAmt,
                            VipFinalAmt = VipFinalAmt,
                            VipReturnIntegral = VipReturnIntegral,
                            VipFinalIntegral = VipFinalIntegral,
                            VipGiftTicketIds = VipGiftTicketIds
                        };
                        // Replaces the whole APPServ response with a new Result object. Fields
                        // that APPServ returned are not carried over, and msg depends only on the
                        // mode.
                        ElleRio.APP.OpenVipCardResultEntity resultEntity = new ElleRio.APP.OpenVipCardResultEntity();
                        resultEntity.Result = resultobj;
                        ResultJson = JsonConvert.SerializeObject(resultEntity);
                    }
                }
                else if (status == "1")
                {
                    if (string.IsNullOrEmpty(ResultJson))
                    {
                        return;
                    }
                    // Mode "1" (OpenNoneMatterCard) parses the padded response JSON. The padding
                    // step is what lets a single row deserialize into the row list here.
                    var resultobj = JsonConvert.DeserializeObject<OpenNoneMatterCardEntityResult>(ResultJson);
                    if (resultobj == null || resultobj.Result == null || resultobj.Result.table == null || resultobj.Result.table.row == null || resultobj.Result.table.row.Count < 1 || string.IsNullOrEmpty(resultobj.Result.table.row[0].Id))
                    {
                        return;
                    }
                    // The rebate is applied only when the first returned row has PaidFlag "1". The
                    // operator id also comes from that row, not from the request.
                    if (resultobj.Result.table.row[0].PaidFlag == "1")
                    {
                        string OperDate = DateTime.Now.ToString("yyyy-MM-dd");
                        string OperId = resultobj.Result.table.row[0].OperId;
                        Double VipReturnAmt = 0;
                        Double VipFinalAmt = 0, VipReturnIntegral = 0, VipFinalIntegral = 0;
                        string VipGiftTicketIds = "";
                        BaseInfoServ.VipOpenCardByPaidFlag(new ElleRio.BaseInfo.VipMEntity()
                        {
                            Id = resultobj.Result.table.row[0].Id,
                            VipClsId = resultobj.Result.table.row[0].VipClsId,
                            BranchId = resultobj.Result.table.row[0].BranchId
                        }, OperId, OperDate, ref VipReturnAmt, ref VipFinalAmt, ref VipReturnIntegral, ref VipFinalIntegral, ref VipGiftTicketIds);
                        // Unlike modes "0" and "2", this mode keeps the rest of the response and
                        // only adds the rebate figures to the first row before re-serializing it.
                        resultobj.Result.table.row[0].VipReturnAmt = VipReturnAmt;
                        resultobj.Result.table.row[0].VipFinalAmt = VipFinalAmt;
                        resultobj.Result.table.row[0].VipReturnIntegral = VipReturnIntegral;
                        resultobj.Result.table.row[0].VipFinalIntegral = VipFinalIntegral;
                        resultobj.Result.table.row[0].VipGiftTicketIds = VipGiftTicketIds;
                        ResultJson = JsonConvert.SerializeObject(resultobj);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
            }
        }
        /// <summary>
        /// After a successful InsertRetailEntity, computes the purchase rebate for the VIP on the
        /// retail sheet in the request and replaces ResultJson with the rebate figures. Missing
        /// sheet or VIP ids leave the response untouched.
        /// </summary>
        private void VipCostReturnCash(string RequestJson, ref string ResultJson)
        {
            try
            {
                if (string.IsNullOrEmpty(RequestJson))
                {
                    return;
                }
                ElleRio.APP.RetailVipCostReturnCashRequest requestmodel = JsonConvert.DeserializeObject<RetailVipCostReturnCashRequest>(RequestJson);
                // Both the retail sheet Id and the VipId must be present; a sale without a VIP
                // ends here with no rebate.
                if (requestmodel == null || requestmodel.Request == null || requestmodel.Request.RetailEntry == null || requestmodel.Request.RetailEntry.row == null || string.IsNullOrEmpty(requestmodel.Request.RetailEntry.row.Id) || string.IsNullOrEmpty(requestmodel.Request.RetailEntry.row.VipId))
                {
                    return;
                }
                double RebateAmt = 0;
                double RebateIntegral = 0;
                double FinalAmt = 0;
                double FinalIntegral = 0;
                // The four ref values come back from ShopSheetServ. DutyTime is the server's
                // current time, while the operator, date and branch come from the uploaded sheet.
                ShopSheetServ.VipCostReturnCash(new ElleRio.Sheet.RetailEntity()
                {
                    Id = requestmodel.Request.RetailEntry.row.Id,
                    VipId = requestmodel.Request.RetailEntry.row.VipId,
                    OperId = requestmodel.Request.RetailEntry.row.OperId,
                    OperDate = requestmodel.Request.RetailEntry.row.OperDate,
                    BranchId = requestmodel.Request.RetailEntry.row.BranchId,
                    DutyTime = DateTime.Now
                }, ref RebateAmt, ref RebateIntegral, ref FinalAmt, ref FinalIntegral, true);
                //修改返回结果
                ElleRio.APP.VipCostReturnResult resultobj = new VipCostReturnResult()
                {
                    status = "0",
                    msg = "保存数据成功",
                    RebateAmt = RebateAmt,
                    RebateIntegral = RebateIntegral,
                    FinalAmt = FinalAmt,
                    FinalIntegral = FinalIntegral
                };
                // The new response is the VipCostReturnResult object itself, with status "0" and
                // the rebate totals, in place of the APPServ result.
                ResultJson = JsonConvert.SerializeObject(resultobj);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
            }
        }
        /// <summary>
        /// Rebate path for online orders. It finds the retail sheet, VIP, operator, date and branch
        /// with a SQL query, then calls ShopSheetServ.VipCostReturnCash. Nothing is returned to the
        /// caller, and failures are only logged.
        /// </summary>
        private void WxVipCostReturnCash(string RequestJson, string type)
        {
            try
            {
                if (string.IsNullOrEmpty(RequestJson))
                {
                    return;
                }
                string Id = string.Empty;
                string sql = string.Empty;
                DataTable dt = null;
                ElleRio.APP.WXOrderVipCostReturnCashRequest requestmodel = JsonConvert.DeserializeObject<WXOrderVipCostReturnCashRequest>(RequestJson);
                // Mode "0" requires both SheetId and RTSheetId, but only SheetId is used, as the
                // delivery note id in the query.
                if (type == "0")
                {
                    if (requestmodel == null || requestmodel.Request == null || string.IsNullOrEmpty(requestmodel.Request.SheetId) || string.IsNullOrEmpty(requestmodel.Request.RTSheetId))
                    {
                        return;
                    }
                    Id = requestmodel.Request.SheetId;
                    // Single quotes in the id are doubled before it is placed inside the quoted
                    // SQL literal. The left join still yields a row when no Retail row matches,
                    // but its VipId is then empty and the method returns below.
                    sql = string.Format(@"select  a.VoucherId as RetailId,a.BranchId,a.OperId2 as operId,a.OperDate2 as OperDate,b.VipId 
                                                            from  DeliveryNote a
                                                            left join Retail b on a.VoucherId=b.Id
                                                            where a.id='{0}'", Id.Replace("'", "''"));
                }
                else
                {
                    if (requestmodel == null || requestmodel.Request == null || string.IsNullOrEmpty(requestmodel.Request.O2oOrderno))
                    {
                        return;
                    }
                    // Mode "1" looks the sale up by its O2oOrderno through the inner join with
                    // RetailIndent. The operator and date then come from the indent row rather
                    // than from the delivery note.
                    Id = requestmodel.Request.O2oOrderno;
                    sql = string.Format(@"select  a.VoucherId as RetailId,a.BranchId,a.OperId as operId,a.OperDate as OperDate,b.VipId 
                                                        from  Retail b
                                                         inner join RetailIndent a on a.VoucherId=b.Id
                                                              where b.O2oOrderno='{0}'", Id.Replace("'", "''"));
                }
                dt = APPServ.GetRetailInfoBySQL(sql);
                // No matching row means no rebate. When several rows match, only the first is
                // used.
                if (dt == null || dt.Rows.Count < 1)
                {
                    return;
                }
                string RetailId = BaseUtil.VarToStr(dt.Rows[0]["RetailId"], "");
                string VipId = BaseUtil.VarToStr(dt.Rows[0]["VipId"], "");
                string OperId = BaseUtil.VarToStr(dt.Rows[0]["OperId"], "");
                string OperDate = BaseUtil.VarToStr(dt.Rows[0]["OperDate"], "");
                string BranchId = BaseUtil.VarToStr(dt.Rows[0]["BranchId"], "");
                // Both the retail id and the VIP id are required; a sale without a VIP gets no
                // rebate.
                if (string.IsNullOrEmpty(RetailId) || string.IsNullOrEmpty(VipId))
                {
                    return;
                }
                double RebateAmt = 0;
                double RebateIntegral = 0;
                double FinalAmt = 0;
                double FinalIntegral = 0;
                // An empty OperDate is replaced by the current time in "yyyy-MM-dd HH:mm:ss" form.
                // The rebate figures written to the ref values are discarded.
                ShopSheetServ.VipCostReturnCash(new ElleRio.Sheet.RetailEntity()
                {
                    Id = RetailId,
                    VipId = VipId,
                    OperId = OperId,
                    OperDate = string.IsNullOrEmpty(OperDate) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : OperDate,
                    BranchId = BranchId,
                    DutyTime = DateTime.Now
                }, ref RebateAmt, ref RebateIntegral, ref FinalAmt, ref FinalIntegral, true);

            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
            }
        }
        #endregion

        /// <summary>
        /// Saves the raw request body as a file named by the fileName parameter in the site's Log
        /// folder. It returns false for an empty body, a missing name, a path outside the folder or
        /// any I/O error.
        /// </summary>
        [HttpPost]
        public bool UpLoad()
        {
            HttpFileCollection files = System.Web.HttpContext.Current.Request.Files;
            if (System.Web.HttpContext.Current.Request.ContentLength > 0)
            {
                string fileName = System.Web.HttpContext.Current.Request["fileName"];
                if (string.IsNullOrEmpty(fileName))
                {
                    return false;
                }
                try
                {
                    // Log folder under the application root. GetPathInFolder rejects names that
                    // would resolve outside it, and that rejection is caught below and returns
                    // false.
                    string savePath = System.Web.Hosting.HostingEnvironment.MapPath("~/") + @"Log\";
                    byte[] btArr = new byte[1024];
                    // FileMode.Create replaces an existing file with the same name. The input
                    // stream is copied in 1024-byte reads until Read returns 0.
                    using (FileStream fs = new FileStream(GetPathInFolder(savePath, fileName), System.IO.FileMode.Create, FileAccess.Write))
                    {
                        int readByte = 0;
                        while ((readByte = System.Web.HttpContext.Current.Request.InputStream.Read(btArr, 0, btArr.Length)) > 0)
                        {
                            fs.Write(btArr, 0, readByte);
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
            return false;
        }
        /// <summary>
        /// Saves the first file of a multipart upload into the Log folder. It uses the fileName
        /// parameter when one is given and otherwise the file name sent by the client.
        /// </summary>
        [HttpPost]
        public bool UpLoadyy()
        {
            HttpFileCollection files = System.Web.HttpContext.Current.Request.Files;
            // A request without any posted file returns false before any path is built.
            if (files.AllKeys.Length < 1)
            {
                return false;
            }
            string fileName = System.Web.HttpContext.Current.Request["fileName"];
            string savePath = "";
            try
            {
                savePath = System.Web.Hosting.HostingEnvironment.MapPath("~/") + @"Log\";
                HttpPostedFile file = files[0];
                // A client-supplied name can contain directory parts; GetPathInFolder throws for
                // any that leave the folder, and the catch turns that into false.
                file.SaveAs(GetPathInFolder(savePath, string.IsNullOrEmpty(fileName) ? file.FileName : fileName));
                return true;
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                return false;
            }
        }

        /// <summary>
        /// 上传文件内容
        /// </summary>
        /// <param name="fileInfo">文件描述信息</param>
        /// <returns></returns>
        [HttpPost]
        public string UpLoadFileInfo(CustomFileInfo fileInfo)
        {
            // Writes one chunk of a file at the given offset inside the Log folder. OpenOrCreate
            // keeps the existing content, so chunks can arrive one call at a time and overwrite or
            // extend the file. The folder path is returned on success, and errors are logged and
            // rethrown.
            string savePath = "";
            try
            {
                savePath = System.Web.Hosting.HostingEnvironment.MapPath("~/") + @"Log\";
                FileStream fsWrite = new FileStream(GetPathInFolder(savePath, fileInfo.Name), FileMode.OpenOrCreate);
                long offSet = fileInfo.OffSet;
                BinaryWriter writer = new BinaryWriter(fsWrite, Encoding.UTF8);
                // The offset is cast to int before seeking, so it must fit in an int. Writing past
                // the current end extends the file.
                writer.Seek((int)offSet, SeekOrigin.Begin);
                writer.Write(fileInfo.SendByte);
                //设置文件偏移和发送的字节长度
                fileInfo.OffSet = fsWrite.Length;
                fileInfo.SendByte = null;
                writer.Close();
                fsWrite.Close();
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw;
            }
            // On success the caller receives the Log folder path, not the full file path.
            return savePath;
        }
        /// <summary>
        /// 商品图片上传
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public bool UpLoadPic()
        {
            // Saves a picture for an item into the Upload folder, then reads it back and stores
            // its relative path and bytes through APPServ.SaveItemPic. It returns false for an
            // empty body, a non-picture extension, a missing itemId or any error.
            HttpFileCollection files = System.Web.HttpContext.Current.Request.Files;
            if (System.Web.HttpContext.Current.Request.ContentLength > 0)
            {
                string fileName = System.Web.HttpContext.Current.Request["fileName"];
                // Only a picture is saved in the web-served Upload folder.
                if (string.IsNullOrEmpty(fileName) || Array.IndexOf(new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }, Path.GetExtension(fileName).ToLower()) < 0)
                {
                    return false;
                }
                // itemId is checked after the extension test, and both checks happen before
                // anything is written to disk.
                string itemId = System.Web.HttpContext.Current.Request["itemId"];
                if (string.IsNullOrEmpty(itemId))
                {
                    return false;
                }
                string savePath = "";
                try
                {
                    string basepath = System.Web.Hosting.HostingEnvironment.MapPath("~/") + @"Upload\";
                    // The resolved full path is kept in savePath and is used both to write the
                    // file and to build the relative path below.
                    savePath = GetPathInFolder(basepath, fileName);
                    byte[] btArr = new byte[1024];
                    using (FileStream fs = new FileStream(savePath, System.IO.FileMode.Create, FileAccess.Write))
                    {
                        int readByte = 0;
                        while ((readByte = System.Web.HttpContext.Current.Request.InputStream.Read(btArr, 0, btArr.Length)) > 0)
                        {
                            fs.Write(btArr, 0, readByte);
                        }
                    }
                    // Reads back the file just written so the stored bytes are the same as those
                    // saved on disk.
                    if (File.Exists(savePath))
                    {
                        using (FileStream fs = File.OpenRead(savePath))
                        {
                            int length = (int)fs.Length;
                            string path = savePath;
                            btArr = new byte[length];
                            fs.Read(btArr, 0, length);
                            //从路径中获得服务器相对目录
                            if (path.IndexOf(@"\Upload\") > 0)
                            {
                                // Keeps the part of the path from the Upload folder on, e.g.
                                // "D:\site\Upload\a.png" becomes "\Upload\a.png". A path without
                                // that segment is passed through whole.
                                path = path.Substring(path.IndexOf(@"\Upload\"));
                            }
                            APPServ.SaveItemPic(itemId, path, btArr);
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogHelper.SetErrorLogAsync(ex);
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Resolves fileName against basePath and returns the full path only when it stays inside
        /// that folder. For example, base "C:\site\Log\" with name "..\web.config" resolves to
        /// "C:\site\web.config", which fails the prefix test and throws ArgumentException.
        /// </summary>
        private static string GetPathInFolder(string basePath, string fileName)
        {
            string baseFull = Path.GetFullPath(basePath);
            // The trailing separator keeps a sibling folder such as "C:\site\LogOld" from passing
            // the prefix test for "C:\site\Log".
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            // Path.Combine returns a rooted fileName unchanged, so an absolute name also has to
            // pass the prefix check below.
            string fullPath = Path.GetFullPath(Path.Combine(baseFull, fileName));
            // The comparison ignores case, matching Windows path rules, so "log" and "Log" count
            // as the same folder.
            if (!fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid file name.", "fileName");
            }
            return fullPath;
        }
        /// <summary>
        /// Streams the newest Android package as a download when RequestStr is "GetAndroidAPK". Any
        /// other value, a missing setting, an empty folder, an error, or a folder whose version
        /// codes all parse to 0 gives HTTP 404.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage GetInfo(string RequestStr)
        {
            FileStream fs = null;
            string fileName = "";
            try
            {
                if (RequestStr == "GetAndroidAPK")
                {
                    if (ConfigurationManager.AppSettings["AndroidposUpgradePackDir"] != null)
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(ConfigurationManager.AppSettings["AndroidposUpgradePackDir"]);
                        FileInfo[] files = directoryInfo.GetFiles();
                        if (files.Length != 0)
                        {
                            if (files.Length == 1)
                            {
                                fs = File.OpenRead(files[0].FullName);
                                fileName = files[0].Name;
                            }
                            else
                            {
                                // newestIndex stays -1 unless some code parses above 0, so a
                                // folder where every code fails to parse returns no file. With one
                                // file, that file is returned without its version being read.
                                int version = 0;
                                int newestIndex = -1;
                                ApkUtil.Reader apkUtilRead = new ApkUtil.Reader();
                                for (int i = 0; i < files.Length; i++)
                                {
                                    ApkUtil.ApkInfo apkInfo = apkUtilRead.GetApkInfo(files[i].FullName);
                                    int aversion = 0;
                                    int.TryParse(apkInfo.VersionCode.Replace(".", ""), out aversion);
                                    if (version < aversion)
                                    {
                                        version = aversion;
                                        newestIndex = i;
                                    }
                                }
                                if (newestIndex >= 0)
                                {
                                    fs = File.OpenRead(files[newestIndex].FullName);
                                    fileName = files[newestIndex].Name;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the folder or packages becomes a 404, and the
                // exception is not logged.
                fs = null;
                fileName = "";
            }
            HttpResponseMessage result=null;
            if (fs!=null)
            {
                result = new HttpResponseMessage(System.Net.HttpStatusCode.OK);
                // StreamContent takes the open FileStream, and disposing the response content
                // closes it.
                result.Content = new StreamContent(fs);
                result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // The file name is URL-encoded for the Content-Disposition header, so a name with
                // spaces or non-ASCII characters is sent in encoded form.
                result.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment")
                {
                    FileName = System.Web.HttpUtility.UrlEncode(fileName)
                };
            }
            else
            {
                result = new HttpResponseMessage(System.Net.HttpStatusCode.NotFound);
            }
            return result;
        }
        /// <summary>
        /// 获取WebPos临时需要拉取的数据
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public SyncListResponse<POSTemplatePicEntity> GetPOSTemplatePicEntityList(int flowId, string branchId)
        {
            // Returns the template-picture rows that BaseInfoServ supplies for the given flowId,
            // together with the MaxFlowId it reports through its out parameter. branchId is not
            // used by the query.
            int MaxFlowId = 0;
            SyncListResponse<POSTemplatePicEntity> result = new SyncListResponse<POSTemplatePicEntity>();
            DataSet ds = BaseInfoServ.GetSysPOSTemplatePic(flowId, out MaxFlowId);
            // Only the first table of the returned DataSet is mapped to entities.
            result.List = XmlSendResult.ToEntityList<POSTemplatePicEntity>(ds.Tables[0]);
            result.MaxFlowId = MaxFlowId;
            return result;
        }

        /// <summary>
        /// 更新网店订单状态(记录日志)
        /// </summary>
        /// <param name="OnLineOrderID">linux返回的网店订单id</param>
        /// <param name="Status">订单状态 0：已完成、1：已取消、2：进行中、3：派送中（点击派送中时需要状态传3，PosApi/App/UpdateOrderStatus?OnLineOrderID=合单Id&Status=3）</param>
        /// <returns></returns>
        [HttpGet]
        public WXInterfaceReturnInfo UpdateOrderStatus(string OnLineOrderID, string Status, string ExpressSheetId = "")
        {
            // Host, port, customer id and token come from the system settings, and their values
            // are joined as "ip:port" to form the request address.
            string kmmicroipport = SysSettingBiz.Proxy.LoadByKey("kmmicro_ip", "").Value + ":" + SysSettingBiz.Proxy.LoadByKey("kmmicro_port", "").Value;
            string kmmicrocustid = SysSettingBiz.Proxy.LoadByKey("kmmicro_custid", "").Value;
            string kmmicrotoken = SysSettingBiz.Proxy.LoadByKey("kmmicro_token", "").Value;
            WXInterfaceReturnInfo RST = new WXInterfaceReturnInfo();
            // Builds the MallOrder XML that is both sent and signed. The order id, status and
            // optional shipping id are escaped for XML, and the customer id from the settings is
            // inserted as stored.
            StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.Append("<MallOrder>");
            sb.AppendFormat("<SheetNo>{0}</SheetNo>", System.Security.SecurityElement.Escape(OnLineOrderID));
            sb.AppendFormat("<Status>{0}</Status>", System.Security.SecurityElement.Escape(Status));
            sb.AppendFormat("<CustID>{0}</CustID>", kmmicrocustid);
            if (!string.IsNullOrEmpty(ExpressSheetId))
            {
                sb.AppendFormat(@"<ShippingOrderId>{0}</ShippingOrderId>", System.Security.SecurityElement.Escape(ExpressSheetId));//配送定单号
            }
            sb.Append("</MallOrder>");
            // The signature is the MD5 of the exact XML text followed by the token. Any change to
            // the XML text after this line would no longer match the sign.
            string sign = Quanerel.Core.StreamUtil.MD5(sb?.ToString() + kmmicrotoken);
            #region  数据推送到微信端接口
            // The XML and its signature travel as query parameters of a GET, with the XML escaped
            // for the URL.
            RST = GetUrl($"http://{kmmicroipport}/microservices/UdateOrderToPF?xml={Uri.EscapeDataString(sb.ToString())}&sign={sign}");
            #endregion
            // Fills Message from the error code. "000" leaves it empty, and the default case also
            // covers the "999" that GetUrl sets on exceptions as well as a null code from a non-OK
            // reply.
            switch (RST.errorCode)
            {
                case "000":
                    RST.Message = "";
                    break;
                case "001":
                    RST.Message = "签名错误";
                    break;
                case "002":
                    RST.Message = $"网络原因{RST.resultError}";
                    break;
                default:
                    RST.Message = $"请确认通讯助手已开启或网络畅通{RST.errorCode},{RST.resultError}";
                    break;
            }
            return RST;
        }
        /// <summary>
        /// Sends a GET and deserializes an XML ResultEntity body. A non-200 reply that does not
        /// throw yields an empty result, and any exception yields errorCode "999" with the
        /// exception message.
        /// </summary>
        public static WXInterfaceReturnInfo GetUrl(string url)
        {         
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    string cookieHeader = string.Empty;
                    // HttpWebRequest.GetResponse throws WebException for HTTP error statuses, so
                    // 4xx and 5xx replies reach the catch and become "999" rather than this check.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        byte[] bytes;
                        using (Stream resStream = response.GetResponseStream())
                        using (MemoryStream ms = new MemoryStream())
                        {
                            resStream.CopyTo(ms);
                            bytes = ms.ToArray();
                        }
                        // The body is always decoded as UTF-8, and then encoded back to UTF-8 for
                        // the serializer.
                        return DeserializeXML<WXInterfaceReturnInfo>(System.Text.Encoding.UTF8.GetString(bytes), "utf-8");
                    }
                    return new WXInterfaceReturnInfo();
                }

            }
            catch (Exception ex)
            {
                // Network and deserialization failures both end here, so callers cannot
                // distinguish them except through resultError.
                return new WXInterfaceReturnInfo { errorCode = "999", resultError = ex.Message };
            }
           

        }
        /// <summary>
        /// Deserializes xml with XmlSerializer after encoding it in the given encoding. The root
        /// element must match T's XmlRoot, e.g. ResultEntity for WXInterfaceReturnInfo, otherwise
        /// Deserialize throws.
        /// </summary>
        public static T DeserializeXML<T>(string xml, string encoding = "utf-8") where T : new()
        {
            T result = new T();
            using (Stream stream = new System.IO.MemoryStream(Encoding.GetEncoding(encoding).GetBytes(xml)))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                result = (T)serializer.Deserialize(stream);
            }
            return result;
        }
        /// <summary>
        /// Reply shape of the order-status service, matched to the ResultEntity root element.
        /// UpdateOrderStatus sets Message locally from errorCode after deserialization.
        /// </summary>
        [XmlRoot(ElementName = "ResultEntity")]
        public class WXInterfaceReturnInfo
        {
            /// <summary>
            /// 如果调用成功，返回True， 如果失败， 返回False
            /// </summary>
            public bool resultBool { get; set; }
            /// <summary>
            ///  如果调用结果失败，返回错误错误码，详情见文档4
            /// </summary>
            public string errorCode { get; set; }
            /// <summary>
            /// 如果调用结果失败， 返回错误原因， 详情请参考文档4
            /// </summary>
            public string resultError { get; set; }
            /// <summary>
            /// 错误信息
            /// </summary>
            public string Message { get; set; }
            /// <summary>
            ///微信参数
            /// </summary>
            public string OnlineStatus { get; set; }

        }
        /// <summary>
        /// pos获取客流信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
       public string GetPassengerInfo(PassengerFlowEntity @event)
        {
            // Events without a person_id get the status "0" reply and are not stored.
            if (@event !=null && !string.IsNullOrEmpty(@event.person_id))
            {
                try
                {
                    var param = JsonConvert.SerializeObject(@event);
                    // Only events that carry a matched customer person_id are recorded. Other
                    // events are accepted but not stored.
                    if (@event.customer != null && !string.IsNullOrEmpty(@event.customer.person_id))
                    {
                        PhotoGraphEntity photographmodel = new PhotoGraphEntity();
                        // The event's face_id goes to PhotoGraphId and its person_id goes to
                        // FaceId, as the entity fields are named.
                        photographmodel.PhotoGraphId = @event.face_id;
                        photographmodel.FaceId = @event.person_id;
                        photographmodel.BranchId = @event.shop_name;
                        photographmodel.OperDate = BaseUtil.VarToDate(@event.capture_at).ToString("yyyy-MM-dd");
                        photographmodel.Gender = @event.gender;
                        photographmodel.Age = @event.age;
                        // Formats the capture time to whole seconds and parses it again, so
                        // sub-second precision is dropped.
                        photographmodel.PhotographDate = BaseUtil.VarToDate(BaseUtil.VarToDate(@event.capture_at).ToString("yyyy-MM-dd HH:mm:ss"));
                        // A person already recorded today is skipped. The VIP message is sent only
                        // after a new row is inserted successfully, so each person triggers at
                        // most one message per day through this path.
                        if (!APPServ.IsExistsTodayPassengerInfo(photographmodel))
                        {
                            if (APPServ.InsertPassengerInfo(photographmodel))
                            {
                                APPServ.SendVipPassengerMessage(photographmodel);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    LogConfig.LogHelper.SetErrorLogAsync(ex);
                }
                // Any event with a person_id gets status "1", even when storing it failed and the
                // error was only logged.
                return "{\"Result\":{\"status\":\"1\",\"msg\":\"参数不为空。\"}}";
            }
            else
            {
                return "{\"Result\":{\"status\":\"0\",\"msg\":\"参数为空。\"}}";
            }
           
        }
        /// <summary>
        /// Body shape read by GetAPPJson: the function request as JSON text, the customer id passed
        /// to APPServ, and the encrypted length of RequestJson.
        /// </summary>
        public class RequestAll
        {
            
            public string RequestJson { get; set; }
            public string CustomerId { get; set; }
            public string key { get; set; }

        }
        /// <summary>
        /// Gzip-compresses a byte array in memory.
        /// </summary>
        public byte[] Compress(byte[] inputBytes)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                // leaveOpen is true so outStream is still usable after the gzip stream is closed.
                using (GZipStream gzipStream = new GZipStream(outStream, CompressionMode.Compress, true))
                {
                    gzipStream.Write(inputBytes, 0, inputBytes.Length);
                    // Closing the gzip stream before ToArray writes the final block and footer;
                    // without it the output would be cut short.
                    gzipStream.Close();
                    return outStream.ToArray();
                }
            }
        }
        /// <summary>
        /// Gunzips a byte array completely into memory. Input that is not gzip data makes CopyTo
        /// throw.
        /// </summary>
        public byte[] Decompress(byte[] inputBytes)
        {
            using (MemoryStream inputStream = new MemoryStream(inputBytes))
            using (MemoryStream outputStream = new MemoryStream())
            using (GZipStream gzipStream = new GZipStream(inputStream, CompressionMode.Decompress))
            {
                gzipStream.CopyTo(outputStream);
                gzipStream.Close();
                return outputStream.ToArray();
            }
        }
        /// <summary>
        /// 压缩
        /// </summary>
        public string  Compress(string input)
        {
            // Uses Encoding.Default, the system code page in .NET Framework, and returns the
            // compressed bytes as Base64. Characters outside that code page do not survive the
            // round trip.
            byte[] bytData = Encoding.Default.GetBytes(input);

            return Convert.ToBase64String(Compress(bytData));
        }
        /// <summary>
        /// 解压缩
        /// </summary>
        public string Decompress(string input)
        {
            // Expects Base64 produced by Compress(string) on a machine with the same default
            // encoding. Invalid Base64 makes FromBase64String throw FormatException.
            byte[] bytData = Convert.FromBase64String(input);
            byte [] result=Decompress(bytData);

            return Encoding.Default.GetString(result);
        }
    }
}
