/*
 * Process entry point: loads log4net settings from log4net.config next to the executable and
 * watches that file so edits take effect while running. It then hands one WindowsService to the
 * Service Control Manager.
 */
using LocalService.Service.Service;
using log4net;
using log4net.Config;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;

namespace LocalService.Service
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        static void Main()
        {
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));//加载log4net配置
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new WindowsService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
