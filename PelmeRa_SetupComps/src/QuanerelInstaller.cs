/*
 * Configures a client program during setup by editing the BravoVo.exe.config file beside this
 * assembly and by storing WCF endpoint settings in the registry. QuanerelInstaller holds static
 * helpers that load that config as XML, rewrite one appSettings value or the client endpoint
 * addresses, and save the file back. MainInstaller is the setup custom action. Its Install reads
 * the package directory, parses server, port and virtual directory from the PelmeRa_Setup[...]
 * executable's name, passes them to ModiWCFUrl, then writes them under
 * HKLM\Software\VALLANOR\WebPos. Its Commit, which the installer framework calls after Install
 * succeeds, starts the program whose path is stored there as posFullName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Xml;

namespace PelmeRa_SetupComps
{
    public class QuanerelInstaller
    {
        /// <summary>
        /// 修改配置文件
        /// </summary>
        /// <param name="serverName">数据库连接</param>
        public static void ModiWebConfig(string serverName)
        {
            try
            {
                    Assembly asm = Assembly.GetExecutingAssembly();
                    // The config is looked up in the directory of the running assembly, not the
                    // current directory, so the file must be installed next to this DLL.
                    string sDir = new System.IO.FileInfo(new FileInfo(asm.Location).Directory.FullName + "\\BravoVo.exe.config").FullName;
                    FileInfo fi = new FileInfo(sDir);

                    if (!fi.Exists)
                    {
                        throw new Exception("没有找到配置文件！ " + fi.FullName);
                    }

                    //验证配置文件
                    serverName = serverName.Replace("\\\\", "\\");
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, Load does not fetch any external DTD or entity that the
                    // file refers to.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(fi.FullName);
                    XmlElement objRootElem = xmlDoc.DocumentElement;
                    XmlNodeList list0 = objRootElem.GetElementsByTagName("appSettings");

                    if (list0.Count > 0)
                    {
                        // Only the direct children of the first appSettings element are walked.
                        // Comments and whitespace have names such as #comment, so the add test
                        // skips them.
                        IEnumerator ieSource = list0.Item(0).GetEnumerator();
                        while (ieSource.MoveNext())
                        {
                            XmlNode objNode = (XmlNode)ieSource.Current;
                            if (objNode.Name == "add")
                            {
                                // Every add child must carry a key attribute, and the matching one
                                // a value attribute, because GetNamedItem returns null for a
                                // missing attribute and reading Value would then throw.
                                if (objNode.Attributes.GetNamedItem("key").Value == "SQLiteDatabase")
                                {
                                    objNode.Attributes.GetNamedItem("value").Value = serverName;
                                }

                            }

                        }
                    }
                    // The file is written back even when no SQLiteDatabase entry matched.
                    xmlDoc.Save(fi.FullName);
               
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 修改 WCF 服务URL地址
        /// </summary>
        /// <param name="ServerName"></param>
        /// <param name="Port"></param>
        /// <param name="AppName"></param>
        public static void ModiWCFUrl(string ServerName, string Port, string AppName)
        {
            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                string sDir = new System.IO.FileInfo(new FileInfo(asm.Location).Directory.FullName + "\\BravoVo.exe.config").FullName;
                FileInfo fi = new FileInfo(sDir);
                if (!fi.Exists)
                {
                    throw new Exception("没有找到配置文件！ " + fi.FullName);
                }

                string serviceUrl = string.Format("http://{0}:{1}/{2}/wcf/shop/shopwcfservice.svc", ServerName, Port, AppName);
                string webPosUpgradeUrl = string.Format("http://{0}:{1}/{2}/wcf/WebPosUpgrade/WebPosUpgradeWCFService.svc", ServerName, Port, AppName);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fi.FullName);
                XmlElement objRootElem = xmlDoc.DocumentElement;
                XmlNodeList list0 = objRootElem.GetElementsByTagName("client");

                // Only the first client element is edited. Every element child of it must have a
                // name attribute.
                if (list0.Count > 0)
                {
                    IEnumerator ieSource = list0.Item(0).GetEnumerator();
                    while (ieSource.MoveNext())
                    {
                        XmlNode objNode = (XmlNode)ieSource.Current;
                        // Non-element children such as comments have a null Attributes collection,
                        // so they must be skipped before the name lookup.
                        if (objNode.NodeType != XmlNodeType.Element)
                            continue;

                        if (objNode.Attributes.GetNamedItem("name").Value == "IShopWCFService")
                        {
                            objNode.Attributes.GetNamedItem("address").Value = serviceUrl;
                        }
                        else if (objNode.Attributes.GetNamedItem("name").Value == "IWebPosUpgradeWCFService")
                        {
                            objNode.Attributes.GetNamedItem("address").Value = webPosUpgradeUrl;
                        }
                    }
                }

                xmlDoc.Save(fi.FullName);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        public static string GetProcessName(string processName)
        {
            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();

                // Returns the full path of the named file in the assembly's directory, or an empty
                // string when it is absent or the name makes a path call throw.
                string sDir = new System.IO.FileInfo(new FileInfo(asm.Location).Directory.FullName + "\\" + processName).FullName;
                FileInfo fi = new FileInfo(sDir);
                if (fi.Exists)
                {
                    return fi.FullName;
                }

            }
            catch { }

            return "";
        }
    }

    /// <summary>
    /// Marks the class so that installer tooling runs it when the assembly is used as a custom
    /// action.
    /// </summary>
    [RunInstaller(true)]
    public class MainInstaller : Installer
    {
        /// <summary>
        /// Used only as the fallback virtual directory name when the setup file name cannot be
        /// parsed.
        /// </summary>
        private const string DefaultWcfDomainName = "MireLio.Hosting";

        private IContainer components = null;

        public MainInstaller()
        {
            InitializeComponent();
            
        }

        public override void Install(IDictionary stateSaver)
        {
            // The base installers run first, and the WCF settings are written only if they did not
            // throw.
            base.Install(stateSaver);
            WriteWcfRegValue();
        }

        /// <summary>
        /// 将WCF网站配置写入注册表中
        /// </summary>
        private void WriteWcfRegValue()
        {
            // If the setup does not pass sourcedir, DirectoryInfo throws inside the lookup below.
            // Its catch resets to defaults, and the empty server name then stops this method.
            string sourceDir = Context.Parameters["sourcedir"];
            string serverDomainName=string.Empty;
            string port=string.Empty;
            string wcfDomainName = string.Empty;

            RetrieveWcfConfigInSourceMsiName(sourceDir,ref serverDomainName,ref port,ref wcfDomainName);

            // Defaults always leave serverDomainName empty, so the registry is written only when
            // the file name parsed into at least three parts and the config update did not throw.
            if (string.IsNullOrEmpty(serverDomainName) || string.IsNullOrEmpty(port) || string.IsNullOrEmpty(wcfDomainName))
                return;

            // For shop01, 8080 and Pos_Wcf this yields "shop01:8080:Pos_Wcf", which is stored
            // under the value name wcfPort.
            string serviceUrl = string.Format("{0}:{1}:{2}", serverDomainName, port, wcfDomainName);

            try
            {
                //HKEY_LOCAL_MACHINE\Software\VALLANOR\WebPos
                Microsoft.Win32.RegistryKey managerKey = Microsoft.Win32.Registry.LocalMachine;
                // The key is opened writable so that CreateSubKey below can add VALLANOR.
                using (Microsoft.Win32.RegistryKey softwareKey = managerKey.OpenSubKey("Software", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    // OpenSubKey returns null when the key is absent. The key is then created,
                    // closed and reopened writable on the next line.
                    if (softwareKey.OpenSubKey("VALLANOR") == null)
                    {
                        Microsoft.Win32.RegistryKey kmKey = softwareKey.CreateSubKey("VALLANOR");
                        kmKey.Close();
                    }

                    Microsoft.Win32.RegistryKey pelmeRaKey = softwareKey.OpenSubKey("VALLANOR", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (pelmeRaKey.OpenSubKey("WebPos") == null)
                    {
                        Microsoft.Win32.RegistryKey webPosKey = pelmeRaKey.CreateSubKey("WebPos", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                        webPosKey.Close();
                    }

                    Microsoft.Win32.RegistryKey webPosItemKey = pelmeRaKey.OpenSubKey("WebPos", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                    webPosItemKey.SetValue("wcfPort", string.IsNullOrEmpty(serviceUrl) ? "" : serviceUrl.Trim(), Microsoft.Win32.RegistryValueKind.String);
                    webPosItemKey.SetValue("wcfDomainName", wcfDomainName.Trim(), Microsoft.Win32.RegistryValueKind.String);
                    webPosItemKey.Close();

                    softwareKey.Close();
                }

            }
            catch (Exception ex)
            {
                // Errors are shown to the user instead of rethrown, so a registry failure does not
                // roll back the installation.
                System.Windows.Forms.MessageBox.Show(string.Format("将WCF网站信息写入注册表出现异常:{0}",ex.Message));
            }

        }
        /// <summary>
        /// 默认安装文件名为：PelmeRa_Setup[serverdomainName_port_wcfdomainName].exe
        /// </summary>
        /// <param name="searchDir">搜索的目录</param>
        /// <param name="serverDomainName">服务器域名或者IP地址</param>
        /// <param name="port">端口号</param>
        /// <param name="wcfDomainName">WCF项目的虚拟目录名</param>
        private void RetrieveWcfConfigInSourceMsiName(string searchDir, ref string serverDomainName, ref string port, ref string wcfDomainName)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(searchDir);
                // When several files match, files[0] is used, and GetFiles does not promise any
                // order.
                FileInfo[] files = di.GetFiles("PelmeRa_Setup*.exe");
                if (files.Length == 0)
                    return;
                string fileName = files[0].Name;
                // Strips ".exe" and the "PelmeRa_Setup" prefix. For
                // "PelmeRa_Setup[shop01_8080_Pos_Wcf].exe" this gives "[shop01_8080_Pos_Wcf]", and
                // the next line turns it into "shop01_8080_Pos_Wcf".
                string temp = fileName.Substring(0, fileName.Length - ".exe".Length).Replace("PelmeRa_Setup", "");

                // A name without brackets, such as PelmeRa_Setup.exe, leaves an empty string,
                // which splits into one part and ends at the length check.
                string paramStr = temp.Replace("[", "").Replace("]", "");

                // Defaults are set before parsing so an early return below leaves the empty server
                // name that tells WriteWcfRegValue to skip the registry.
                InitWcfConfigVal(ref serverDomainName, ref port, ref wcfDomainName);

                // For "shop01_8080_Pos_Wcf" the split gives shop01, 8080, Pos and Wcf. The loop
                // below rejoins the tail, so wcfDomainName becomes "Pos_Wcf".
                string[] arrParam = paramStr.Split(new char[] { '_' });

                if (arrParam.Length < 3)
                    return;

                serverDomainName = arrParam[0];
                port = arrParam[1];
                wcfDomainName = arrParam[2];

                if (arrParam.Length > 3)
                {
                    for (int i = 3; i < arrParam.Length; i++)
                    {
                        wcfDomainName += "_" + arrParam[i];
                    }
                }

                // The config is rewritten before the caller touches the registry. If this throws,
                // for instance because the config file is missing, the catch resets to defaults
                // and no registry values are written.
                QuanerelInstaller.ModiWCFUrl(serverDomainName, port, wcfDomainName);
            }
            catch
            {
                InitWcfConfigVal(ref serverDomainName, ref port, ref wcfDomainName);
            }

        }

        /// <summary>
        /// 初始化安装文件名中的WCF网站配置
        /// </summary>
        /// <param name="serverDomainName">服务器域名或者IP地址</param>
        /// <param name="port">端口号</param>
        /// <param name="wcfDomainName">WCF项目的虚拟目录名</param>
        private static void InitWcfConfigVal(ref string serverDomainName, ref string port, ref string wcfDomainName)
        {
            serverDomainName = string.Empty;
            // The port and domain defaults never reach the registry on their own, because
            // serverDomainName stays empty.
            port = "80";
            wcfDomainName = DefaultWcfDomainName;
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
            try
            {
                string pfn = string.Empty;
                //HKEY_LOCAL_MACHINE\Software\VALLANOR\WebPos
                Microsoft.Win32.RegistryKey lm = Microsoft.Win32.Registry.LocalMachine;
                // The key is opened read-only, and a missing key skips the launch.
                Microsoft.Win32.RegistryKey key = lm.OpenSubKey(@"Software\VALLANOR\WebPos");
                if (key != null)
                {
                    // If posFullName is absent, GetValue returns null, ToString throws and the
                    // empty catch ends Commit quietly. A path that cannot be started is swallowed
                    // the same way.
                    pfn = key.GetValue("posFullName").ToString();

                    System.Diagnostics.Process.Start(pfn);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The container created in InitializeComponent is disposed only on an explicit Dispose,
        /// not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
