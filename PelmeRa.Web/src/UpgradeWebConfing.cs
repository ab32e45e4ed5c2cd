/*
 * Edits the Web.config file in a given folder in place, adding WCF service activations, service
 * entries with endpoints, a webHttpBinding binding and appSettings entries when they are absent.
 * Each public method looks for Web.config only in the top level of the folder and loads it into an
 * XmlDocument. It checks for an existing entry, builds any missing elements through the private
 * Create helpers, and saves the whole document back. No state is kept between calls, since every
 * method reloads the file. Most methods swallow exceptions, so a missing section or an unreadable
 * file leaves the file unchanged without notice.
 */
#region 引用
using System;
using System.IO;
using System.Linq;
using System.Xml;
#endregion

namespace PelmeRa.Web
{
    /// <summary>
    /// 切割服务添加
    /// </summary>
    public class UpgradeWebConfing
    {
        /// <summary>
        /// Adds a serviceActivations add element and a services service element for the price-tag
        /// service, each only when missing, and saves after each addition. The activation check
        /// compares the caller's relativeAddress. The element it adds always carries the fixed
        /// PrintPriceTagService.svc address, service type and WebServiceHostFactory.
        /// </summary>
        public static void CreatePriceTagServicesNote(string path, string nameValue, string relativeAddress)
        {
            try
            {
                DirectoryInfo TheFolder = new DirectoryInfo(path);
                // Only the folder itself is searched, and with no Web.config there the method
                // returns without change. A folder that does not exist makes GetFiles throw, which
                // the catch absorbs.
                var fileInfo = TheFolder.GetFiles("Web.config", SearchOption.TopDirectoryOnly).FirstOrDefault();
                if (fileInfo != null)
                {
                    XmlDocument xml = new XmlDocument();
                    // Malformed XML makes Load throw, and the file is then left untouched.
                    xml.Load(fileInfo.FullName);
                    XmlElement root = xml.DocumentElement;

                    //添加serviceActivations有关的XML元素
                    XmlNode serviceActivations = xml.SelectSingleNode("//serviceActivations");
                    // Counts element children whose relativeAddress equals the argument, and the
                    // NodeType test skips comments and whitespace. A child element with no
                    // relativeAddress attribute gives a null from Attributes, so reading Value
                    // throws and the catch ends the method. A document with no serviceActivations
                    // element does the same.
                    var cutGoodsTagServices = serviceActivations.ChildNodes.Cast<XmlNode>().Where(x => x.NodeType == XmlNodeType.Element && x.Attributes["relativeAddress"].Value == relativeAddress).ToList().Count();
                    if (cutGoodsTagServices <= 0)
                    {
                        XmlElement xmlElement = CreateServiceActivation(xml, "PrintPriceTagService.svc", "MireLio.Realize.PrintPriceTag.PrintPriceTagService", "System.ServiceModel.Activation.WebServiceHostFactory");
                        serviceActivations.AppendChild(xmlElement);
                        // Saving here keeps the activation on disk even if the services step below
                        // throws.
                        xml.Save(fileInfo.FullName);
                    }

                    // A path starting with // searches the whole document whatever node it is
                    // called on, so this finds the first services element anywhere in the file.
                    XmlNode services = root.SelectSingleNode("//services");
                    var webServices = services.ChildNodes.Cast<XmlNode>().Where(x => x.NodeType == XmlNodeType.Element && x.Attributes["name"].Value == nameValue).ToList().Count();
                    if (webServices <= 0)
                    {
                        XmlElement webServicesXml = xml.CreateElement("service");
                        webServicesXml.SetAttribute("name", nameValue);
                        //[System.Web.Configuration] endpoint标签
                        XmlElement endpoint = CreateEndpointNote(xml, "", "webHttp_Behabior", "webHttpBinding", "", @"MireLio.Contract.IPrintPriceTag.IPrintPriceTagService");
                        webServicesXml.AppendChild(endpoint);

                        services.AppendChild(webServicesXml);
                        xml.Save(fileInfo.FullName);

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// APP查价WCF添加
        /// </summary>
        /// <param name="path"></param>
        /// <param name="nameValue"></param>
        /// <param name="relativeAddress"></param>
        public static void CreateAPPWCFServiceNote(string path, string nameValue, string relativeAddress)
        {
            // Runs the same two steps as CreatePriceTagServicesNote for the app service. A third
            // step adds the App.Binding binding that the endpoint's bindingConfiguration names.
            try
            {
                DirectoryInfo TheFolder = new DirectoryInfo(path);
                var fileInfo = TheFolder.GetFiles("Web.config", SearchOption.TopDirectoryOnly).FirstOrDefault();
                if (fileInfo != null)
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(fileInfo.FullName);
                    XmlElement root = xml.DocumentElement;

                    //添加serviceActivations有关的XML元素
                    XmlNode serviceActivations = xml.SelectSingleNode("//serviceActivations");
                    var cutGoodsTagServices = serviceActivations.ChildNodes.Cast<XmlNode>().Where(x => x.NodeType == XmlNodeType.Element && x.Attributes["relativeAddress"].Value == relativeAddress).ToList().Count();
                    if (cutGoodsTagServices <= 0)
                    {
                        XmlElement xmlElement = CreateServiceActivation(xml, "APPWCFService.svc", "MireLio.Realize.APPService.APPWCFService", "System.ServiceModel.Activation.WebServiceHostFactory");
                        serviceActivations.AppendChild(xmlElement);
                        xml.Save(fileInfo.FullName);
                    }

                    XmlNode services = root.SelectSingleNode("//services");
                    var webServices = services.ChildNodes.Cast<XmlNode>().Where(x => x.NodeType == XmlNodeType.Element && x.Attributes["name"].Value == nameValue).ToList().Count();
                    if (webServices <= 0)
                    {
                        XmlElement webServicesXml = xml.CreateElement("service");
                        webServicesXml.SetAttribute("name", nameValue);
                        //[System.Web.Configuration] endpoint标签
                        XmlElement endpoint = CreateEndpointNote(xml, "", "webHttp_Behabior", "webHttpBinding", "App.Binding", @"MireLio.Contract.IAPPService.IAPPWCFService");
                        webServicesXml.AppendChild(endpoint);

                        services.AppendChild(webServicesXml);
                        xml.Save(fileInfo.FullName);

                    }

                     // 服务[bindings]
                     XmlNode servicesType = root.SelectSingleNode("//bindings");
                    // The App.Binding entry counts as present only under a webHttpBinding element of
                    // the first bindings. An existing webHttpBinding element is reused.
                    var servicesTypes = servicesType.SelectNodes("webHttpBinding/binding[@name='App.Binding']").Count;
                    if (servicesTypes <= 0)
                    {
                        // 创建[webHttpBinding]元素
                        XmlElement webHttpBinding = (XmlElement)servicesType.SelectSingleNode("webHttpBinding") ?? xml.CreateElement("webHttpBinding");
                        XmlElement bindingmax = xml.CreateElement("binding");
                        bindingmax.SetAttribute("name", "App.Binding");
                        // 2147483647 is Int32.MaxValue, so both the buffer and the
                        // received-message size limits are raised to the largest int value.
                        bindingmax.SetAttribute("maxBufferSize", "2147483647");
                        bindingmax.SetAttribute("maxReceivedMessageSize", "2147483647");
                        webHttpBinding.AppendChild(bindingmax);
                        // A newly created webHttpBinding is attached here. A reused one already
                        // sits under bindings and is not appended a second time.
                        if (webHttpBinding.ParentNode == null)
                        {
                            servicesType.AppendChild(webHttpBinding);
                        }
                        // Each Save rewrites the whole document. So a run may write the file
                        // three times, for the activation, the service and the binding.
                        xml.Save(fileInfo.FullName);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 网页消息推送WCF添加
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="key">A默认为相对路径</param>
        /// <param name="value">B默认为绝对路径</param>
        /// <param name="Post"></param>
        public static bool CreateFleckServiceNote(string path, string key, string value, string Post)
        {
            // Becomes true only when the file is written, either by adding the key or by changing
            // its value. It stays false when the value already matches, when Web.config is
            // missing, or when an exception other than access denied is swallowed.
            bool isYes = false;
            try
            {
                DirectoryInfo TheFolder = new DirectoryInfo(path);
                var fileInfo = TheFolder.GetFiles("Web.config", SearchOption.TopDirectoryOnly).FirstOrDefault();
                if (fileInfo != null)
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(fileInfo.FullName);

                    //添加appSettings有关的XML元素
                    XmlNode serviceActivations = xml.SelectSingleNode("//appSettings");

                    // FindAppSettingNode searches the whole document, not only appSettings. An add
                    // element with this key in any section therefore counts as existing, and that
                    // element's value is the one updated.
                    XmlElement FleckWebsocketBind = FindAppSettingNode(serviceActivations, key);
                    if (FleckWebsocketBind == null)
                    {
                        // The stored value is value and Post joined with no separator, e.g. value
                        // "A" and Post "B" give "AB". The comparison below uses the same join, so
                        // a later call with the same pair writes nothing.
                        XmlElement xmlElement = CreateAppSettingNode(xml, key, value + Post);
                        serviceActivations.AppendChild(xmlElement);
                        xml.Save(fileInfo.FullName);
                        isYes = true;
                    }
                    else
                    {
                        // An add element that has the key but no value attribute gives a null
                        // here. The access throws, the catch swallows it, and the method returns
                        // false.
                        if (FleckWebsocketBind.Attributes["value"].Value != value + Post)
                        {
                            FleckWebsocketBind.Attributes["value"].Value = value + Post;
                            xml.Save(fileInfo.FullName);
                            isYes = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The test depends on the exception message text, so only an exception whose
                // message contains this localized access-denied phrase is turned into a new
                // exception. That new exception carries a user message ending in an HTML line
                // break and does not keep the original as its inner exception. All other
                // exceptions are swallowed.
                if (ex.Message.Contains("的访问被拒绝"))
                {
                    throw new System.Exception("请给配置文件夹Web.config赋写入权限,不然消息推送功能将无法使用。<br/>");
                }
            }
            return isYes;
        }
        /// <summary>
        /// [privatedll]切割WCF节点添加
        /// </summary>
        /// <param name="path"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void ComCreateAppSettingsNote(string path, string key, string value)
        {
            // Adds an appSettings entry only when no add element with the key exists. Unlike
            // CreateFleckServiceNote it never changes an existing value, and it reports nothing
            // back.
            try
            {
                DirectoryInfo TheFolder = new DirectoryInfo(path);
                var fileInfo = TheFolder.GetFiles("Web.config", SearchOption.TopDirectoryOnly).FirstOrDefault();
                if (fileInfo != null)
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(fileInfo.FullName);

                    //添加appSettings有关的XML元素
                    XmlNode appSettings = xml.SelectSingleNode("//appSettings");

                    XmlElement cutWebsocketBind = FindAppSettingNode(appSettings, key);
                    if (cutWebsocketBind == null)
                    {

                        XmlElement xmlElement = CreateAppSettingNode(xml, key, value);
                        appSettings.AppendChild(xmlElement);
                        xml.Save(fileInfo.FullName);
                    }


                }
            }
            catch (Exception ex)
            {
                // Handles access denied the same way as CreateFleckServiceNote, with a shorter
                // message, and swallows every other exception.
                if (ex.Message.Contains("的访问被拒绝"))
                {
                    throw new System.Exception("请给配置文件夹Web.config赋写入权限。<br/>");
                }
            }
        }

        /// <summary>
        /// 查找指定key的[add]标签
        /// </summary>
        /// <param name="node"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static XmlElement FindAppSettingNode(XmlNode node, string key)
        {
            // Because the path starts with //, the search runs from the document root whatever
            // node is passed. It returns the first add element in document order whose key
            // matches, or null. The node argument matters only in that a null node makes the call
            // throw.
            return node.SelectNodes("//add[@key]").Cast<XmlNode>().OfType<XmlElement>().FirstOrDefault(x => x.GetAttribute("key") == key);
        }


        #region 创建[serviceActivation]标签
        /// <summary>
        /// 创建[serviceActivation]标签
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="relativeAddress"></param>
        /// <param name="service"></param>
        /// <param name="factory"></param>
        /// <returns></returns>
        private static XmlElement CreateServiceActivation(XmlDocument xml, string relativeAddress, string service, string factory)
        {
            // The element is created by the document but not attached, so the caller appends it
            // and saves.
            XmlElement serviceActivationXml = xml.CreateElement("add");
            serviceActivationXml.SetAttribute("relativeAddress", relativeAddress);
            serviceActivationXml.SetAttribute("service", service);
            serviceActivationXml.SetAttribute("factory", factory);
            return serviceActivationXml;
        }
        #endregion

        /// <summary>
        /// 写入APPtest正式
        /// </summary>
        /// <param name="path"></param>
        public static void CreateAppNote(string path)
        {
            // The presence check looks at O2OToshopAddApi alone. When that key is missing, both
            // O2OToshopAddApi and O2OToshopAdd are appended and written in one save.
            try
            {
                DirectoryInfo TheFolder = new DirectoryInfo(path);
                var fileInfo = TheFolder.GetFiles("Web.config", SearchOption.TopDirectoryOnly).FirstOrDefault();
                if (fileInfo != null)
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(fileInfo.FullName);

                    //添加appSettings有关的XML元素
                    XmlNode serviceActivations = xml.SelectSingleNode("//appSettings");


                    // As in FindAppSettingNode, the // path matches an add element with this key
                    // anywhere in the document, not only under appSettings.
                    XmlElement o2otoappapi = (XmlElement)serviceActivations.SelectSingleNode("//add[@key='O2OToshopAddApi']");
                    if (o2otoappapi == null)
                    {
                        XmlElement xmlElement = CreateAppSettingNode(xml, "O2OToshopAddApi", @"http://api.o2o-shop.example");
                        serviceActivations.AppendChild(xmlElement);

                        xmlElement = CreateAppSettingNode(xml, "O2OToshopAdd", @"http://mp.o2o-shop.example/Weixin_Beta/AllOf/Account/LoginGate");
                        serviceActivations.AppendChild(xmlElement);

                        xml.Save(fileInfo.FullName);
                    }
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// 创建[add]标签
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="id"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XmlElement CreateAppSettingNode(XmlDocument xml, string id, string value)
        {
            // Builds an unattached add element with key and value attributes, which the public
            // Create methods append under appSettings before saving.
            XmlElement cutGoodsPageSizeXml = xml.CreateElement("add");
            cutGoodsPageSizeXml.SetAttribute("key", id);
            cutGoodsPageSizeXml.SetAttribute("value", value);
            return cutGoodsPageSizeXml;
        }

        #region 创建[endpoint]标签
        /// <summary>
        /// 创建[endpoint]标签
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="address"></param>
        /// <param name="behaviorConfiguration"></param>
        /// <param name="binding"></param>
        /// <param name="bindingConfiguration"></param>
        /// <param name="contract"></param>
        /// <returns></returns>
        private static XmlElement CreateEndpointNote(XmlDocument xml, string address, string behaviorConfiguration, string binding, string bindingConfiguration, string contract)
        {
            // All five attributes are written even when their values are empty. Each call builds
            // its own identity child, so no element is shared between endpoints.
            XmlElement endpointXml = xml.CreateElement("endpoint");
            endpointXml.SetAttribute("address", address);
            endpointXml.SetAttribute("behaviorConfiguration", behaviorConfiguration);
            endpointXml.SetAttribute("binding", binding);
            endpointXml.SetAttribute("bindingConfiguration", bindingConfiguration);
            endpointXml.SetAttribute("contract", contract);
            XmlElement identity = CreateIdentityDns(xml);
            endpointXml.AppendChild(identity);

            return endpointXml;

        }
        #endregion

        #region 创建[identity、dns]标签
        /// <summary>
        /// 创建[identity、dns]标签
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        private static XmlElement CreateIdentityDns(XmlDocument xml)
        {
            XmlElement identityServiceXml = xml.CreateElement("identity");
            XmlElement dnsServiceXml = xml.CreateElement("dns");
            // Every endpoint built here gets an identity whose dns value is the fixed localhost.
            dnsServiceXml.SetAttribute("value", "localhost");

            identityServiceXml.AppendChild(dnsServiceXml);
            return identityServiceXml;
        }
        #endregion

        /// <summary>
        /// 检测是否存在指定的节点
        /// </summary>
        /// <param name="path"></param>
        /// <param name="nameValue"></param>
        /// <param name="relativeAddress"></param>
        /// <returns></returns>
        public static bool IsExistsPriceConfig(string path, string nameValue, string relativeAddress)
        {
            // Runs the same two lookups as CreatePriceTagServicesNote without writing anything. It
            // returns true only when both the activation with relativeAddress and the service with
            // nameValue exist, and a missing Web.config gives false.
            bool result = false;
            try
            {
                DirectoryInfo TheFolder = new DirectoryInfo(path);
                var fileInfo = TheFolder.GetFiles("Web.config", SearchOption.TopDirectoryOnly).FirstOrDefault();
                if (fileInfo != null)
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(fileInfo.FullName);
                    XmlElement root = xml.DocumentElement;

                    XmlNode serviceActivations = xml.SelectSingleNode("//serviceActivations");
                    var cutGoodsTagServices = serviceActivations.ChildNodes.Cast<XmlNode>().Where(x => x.NodeType == XmlNodeType.Element && x.Attributes["relativeAddress"].Value == relativeAddress).ToList().Count();
                    bool i = cutGoodsTagServices > 0;

                    XmlNode services = root.SelectSingleNode("//services");
                    var webServices = services.ChildNodes.Cast<XmlNode>().Where(x => x.NodeType == XmlNodeType.Element && x.Attributes["name"].Value == nameValue).ToList().Count();
                    bool d = webServices > 0;

                    if (i && d)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing section or a compared element that lacks the
                // attribute, is passed to ExecLog with a label and reported as false. A false
                // result therefore cannot tell absence from error.
                GalvaVio.Web.SysUtil.ExecLog("配置文件是否存在", ex.Message);
                result = false;
            }
            return result;
        }
    }
}
