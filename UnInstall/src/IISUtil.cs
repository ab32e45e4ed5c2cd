using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using System.Diagnostics;
using System.ServiceProcess;
using System.Net;

namespace UnInstall
{
    internal static class IISUtil
    {
        /// <summary>
        /// 检索所有IIS下的所有虚拟目录，前提条件是开启WWW服务
        /// </summary>
        internal static List<VirtualDir> RetrieveAllVirtualDirs()
        {
            DirectoryEntry deWebSites = new DirectoryEntry("IIS://localhost/W3SVC");

            List<VirtualDir> virDirList = new List<VirtualDir>();

            //网站节点的特征是ServerBinding属性
            IEnumerable<DirectoryEntry> webSiteEntrys =
                    deWebSites.Children.Cast<DirectoryEntry>().Where(t => t.Properties["ServerBindings"].Value != null && t.Properties["ServerBindings"].Value.ToString().Split(':').Length == 3);

            // A binding such as ":80:" splits into ["", "80", ""], which has three parts and
            // passes the filter; the port is then the middle part.
            foreach (DirectoryEntry de in webSiteEntrys)
            {
                //具有IIS网站的标识出现，这实际意味者ServerComment为网站名称
                object websit = de.Properties["ServerComment"].Value;
                // Sites without a ServerComment are skipped, so every returned entry has a site
                // name.
                if (websit == null)
                    continue;
                //绑定信息
                var bindinfo = de.Properties["ServerBindings"].Value.ToString().Split(':');

                //节点root下节点， 获取网站根节点
                var deRoot = de.Children.Cast<DirectoryEntry>().FirstOrDefault(t => t.Name.ToLower() == "root");
                // Only direct children of the root node are read; directories nested deeper are
                // not visited.
                var deSites = deRoot.Children.Cast<DirectoryEntry>();
                foreach (DirectoryEntry siteItem in deSites)
                {
                    //AppFriendlyName name
                    var virName = siteItem.Properties["AppFriendlyName"].Value;
                    // With no friendly name, the name becomes the last segment of AppRoot after
                    // backslashes are turned into slashes. For example, "/LM/W3SVC/1/ROOT/MyApp"
                    // gives "MyApp", and a missing AppRoot gives "" because LastIndexOf returns -1
                    // and Substring(0) keeps the whole empty string.
                    if (virName == null || virName.ToString() == string.Empty)
                    {
                        var fname = siteItem.Properties["AppRoot"].Value == null ? "" : siteItem.Properties["AppRoot"].Value.ToString().Replace("\\", "/");
                        int index = fname.LastIndexOf('/');
                        virName = fname.Substring(index + 1);
                    }
                    var fileName = siteItem.Properties["Path"].Value;
                    // After the fallback above virName is never null, so only nodes without a Path
                    // value are dropped.
                    if (virName != null && fileName != null)
                    {
                        VirtualDir virDir = new VirtualDir(virName.ToString());
                        virDir.PhysicalPath = fileName.ToString();
                        virDir.WebSitName = websit.ToString();
                        // The site filter has already required three parts, so this branch always
                        // takes the port from the middle of the binding.
                        if (bindinfo.Length == 3)
                        {
                            virDir.Port = bindinfo[1];
                        }
                        virDirList.Add(virDir);
                    }
                }
            }
            return virDirList;
        }

        /// <summary>
        /// Repeats the listing walk, but always takes the name from AppRoot. For each directory it
        /// builds text with the site bindings as a header, followed by one "K:name V:value" line
        /// per metabase property.
        /// </summary>
        internal static void WriteWebSitesAllProps()
        {
            DirectoryEntry deWebSites = new DirectoryEntry("IIS://localhost/W3SVC");

            List<VirtualDir> virDirList = new List<VirtualDir>();

            //网站节点的特征是ServerBinding属性
            IEnumerable<DirectoryEntry> webSiteEntrys =
                    deWebSites.Children.Cast<DirectoryEntry>().Where(t => t.Properties["ServerBindings"].Value != null && t.Properties["ServerBindings"].Value.ToString().Split(':').Length == 3);

            foreach (DirectoryEntry de in webSiteEntrys)
            {
                //具有IIS网站的标识出现，这实际意味者ServerComment为网站名称
                object websit = de.Properties["ServerComment"].Value;
                if (websit == null)
                    continue;
                //绑定信息
                var bindinfo = de.Properties["ServerBindings"].Value.ToString().Split(':');

                //节点root下节点， 获取网站根节点
                var deRoot = de.Children.Cast<DirectoryEntry>().FirstOrDefault(t => t.Name.ToLower() == "root");
                var deSites = deRoot.Children.Cast<DirectoryEntry>();
                foreach (DirectoryEntry siteItem in deSites)
                {
                        var fname = siteItem.Properties["AppRoot"].Value == null ? "" : siteItem.Properties["AppRoot"].Value.ToString().Replace("\\", "/");
                        int index = fname.LastIndexOf('/');
                        object virName = fname.Substring(index + 1);
                    var fileName = siteItem.Properties["Path"].Value;
                    if (virName != null && fileName != null)
                    {
                        VirtualDir virDir = new VirtualDir(virName.ToString());
                        virDir.PhysicalPath = fileName.ToString();
                        virDir.WebSitName = websit.ToString();
                        string strSites = string.Empty;
                        strSites += string.Format("****{0}***********{1}", de.Properties["ServerBindings"].Value,Environment.NewLine);
                        foreach (PropertyValueCollection pvc in siteItem.Properties)
                        {
                            strSites += string.Format("K:{0} V:{1}{2}", pvc.PropertyName, pvc.Value, Environment.NewLine);
                        }
                        
                    }
                }
            }
        }
        internal static String RetrieveIpAddress()
        {
            // Takes the first resolved address of this host that is not IPv6 link-local, in the
            // order DNS returns them, so it may be an IPv4 or a global IPv6 address.
            IPAddress ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(t => !t.IsIPv6LinkLocal);

            // When no such address exists, the host name itself is returned.
            if (ip == null) return Dns.GetHostName();

            return ip.ToString();
        }

        /// <summary>
        /// 启动IIS
        /// </summary>
        internal static void StartIIS()
        {
            try
            {
                // iisreset is given 20 seconds instead of the default 5.
                ExecuteCmdLine("iisreset /start", 20000);
            }
            catch (Exception)
            {
                // This fallback runs only if ExecuteCmdLine throws, for example when cmd.exe
                // cannot be started. A timeout or a failing exit from iisreset does not throw and
                // so never reaches here.
                using (ServiceController iisAdmin = new ServiceController("iisadmin"))
                {
                    if (iisAdmin.Status == ServiceControllerStatus.Stopped)
                    {
                        iisAdmin.Start();
                        // Any error from the service controller here, including the 10-second wait
                        // running out, is not caught and reaches the caller.
                        iisAdmin.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 10));
                    }
                }
            }
        }

        /// <summary>
        /// 关闭IIS
        /// </summary>
        internal static void StopIIS()
        {
            try
            {
                ExecuteCmdLine("iisreset /stop", 20000);
            }
            catch (Exception)
            {
                using (ServiceController iisAdmin = new ServiceController("iisadmin"))
                {
                    // The service is stopped only when it is running and reports that it can stop;
                    // any other state is left alone.
                    if (iisAdmin.Status == ServiceControllerStatus.Running && iisAdmin.CanStop)
                    {
                        iisAdmin.Stop();
                        iisAdmin.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 10));
                    }
                }
            }
        }
        /// <summary>
        /// 执行cmd命令
        /// </summary>
        /// <param name="command"></param>
        /// <param name="timeoutInMs"></param>
        private static void ExecuteCmdLine(string command, int timeoutInMs = 5000)
        {
            // Returns once the command exits or the timeout passes, whichever comes first; the
            // exit code and the redirected output are never read.
            using (Process process = new Process())
            {
                process.StartInfo.FileName = "cmd.exe";
                process.StartInfo.Arguments = "/c " + command;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.CreateNoWindow = true;

                process.Start();
                process.WaitForExit(timeoutInMs);
            }
        }

        /// <summary>
        /// 删除虚拟目录
        /// </summary>
        /// <param name="virDir"></param>
        public static void DeleteVirDir(VirtualDir virDir)
        {
            try
            {
                DirectoryEntry deWebSites = new DirectoryEntry("IIS://localhost/W3SVC");
                // Sites are matched by ServerComment, the same property RetrieveAllVirtualDirs
                // copies into WebSitName.
                var website = deWebSites.Children.Cast<DirectoryEntry>().FirstOrDefault(t => (string)t.Properties["ServerComment"].Value == virDir.WebSitName);
                if (website != null)
                {
                    try
                    {
                        // The site node's Name, which is its metabase key under W3SVC, is used to
                        // open that site's root directly.
                        DirectoryEntry root = new DirectoryEntry(string.Format("IIS://localhost/W3SVC/{0}/root", website.Name));
                        var files = root.Children.Cast<DirectoryEntry>().ToList();
                        // Match on the node name first, case-insensitively. Only if that finds
                        // nothing, match on AppFriendlyName, and only for a non-empty name, so an
                        // empty name cannot match a node with an empty friendly name.
                        DirectoryEntry file = files.FirstOrDefault(t => (t.Name ?? "").ToLower().Equals(virDir.Name.ToLower()))
                            ?? files.FirstOrDefault(t => virDir.Name.Length > 0 && t.Properties["AppFriendlyName"].Value != null && t.Properties["AppFriendlyName"].Value.ToString().ToLower().Equals(virDir.Name.ToLower()));
                        if (file != null)
                        {
                            // DeleteTree removes the node together with all of its children, and
                            // the change is then committed on the parent root.
                            file.DeleteTree();
                            root.CommitChanges();
                        }
                    }catch{ }
                }
            }
            catch (Exception ex)
            {
                // Errors from the outer steps, such as opening W3SVC or enumerating sites, are
                // rethrown with the directory name added to the message.
                throw new Exception(string.Format("删除网站{0}失败，请稍后再IIS中手动删除:{1}",virDir.Name, ex.Message));
            }             
        }
    }
}
