/*
 * Install hooks for the Windows service. Before installing, any service already registered under
 * the same name is stopped and deleted by running sc delete in a hidden cmd.exe. After installing,
 * the new service is started, and before uninstalling, a running instance is stopped. Every hook
 * catches exceptions and writes the message through WindowsService.Log, so an error inside these
 * hooks is logged instead of thrown.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.ServiceProcess;

namespace LocalService.Service
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        /// <summary>
        /// InitializeComponent has to run first because it creates serviceInstaller1, and every
        /// hook below reads that object's ServiceName.
        /// </summary>
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            try
            {
                var services = ServiceController.GetServices();
                // The name is looked up among the installed services first. A ServiceController
                // built for a name that does not exist throws InvalidOperationException when
                // Status is read.
                if (services.Count(it => it.ServiceName == serviceInstaller1.ServiceName) > 0)
                {
                    ServiceController controller = new ServiceController(serviceInstaller1.ServiceName);
                    if (controller != null)
                    {
                        if (controller.Status == ServiceControllerStatus.Running)
                        {
                            // Stop only sends the request; the WaitForStatus call below blocks
                            // with no timeout until the service reports Stopped, and only then is
                            // the old registration deleted.
                            controller.Stop();
                            controller.WaitForStatus(ServiceControllerStatus.Stopped);
                        }

                        // The old registration is removed by typing the sc delete command into the
                        // redirected standard input of a windowless cmd.exe.
                        Process p = new Process();
                        //设置要启动的应用程序
                        p.StartInfo.FileName = "cmd.exe";
                        //是否使用操作系统shell启动
                        p.StartInfo.UseShellExecute = false;
                        // 接受来自调用程序的输入信息
                        p.StartInfo.RedirectStandardInput = true;
                        //输出信息
                        p.StartInfo.RedirectStandardOutput = true;
                        // 输出错误
                        p.StartInfo.RedirectStandardError = true;
                        //不显示程序窗口
                        p.StartInfo.CreateNoWindow = true;
                        //启动程序
                        p.Start();
                        //向cmd窗口发送输入信息
                        p.StandardInput.WriteLine(string.Format("sc delete {0}", serviceInstaller1.ServiceName));
                        p.StandardInput.AutoFlush = true;
                        // The wait for the shell is capped at 2000 ms, after which Close releases
                        // this Process object's resources.
                        p.WaitForExit(2000);
                        p.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                WindowsService.Log(ex.Message);
            }
        }

        /// <summary>
        /// The freshly registered service is started as soon as installation finishes. Start only
        /// issues the request and does not wait for Running.
        /// </summary>
        protected override void OnAfterInstall(IDictionary savedState)
        {
            try
            {
                ServiceController controller = new ServiceController(serviceInstaller1.ServiceName);
                if (controller != null)
                {
                    controller.Start();
                }
            }
            catch (Exception ex)
            {
                WindowsService.Log(ex.Message);
            }
        }

        /// <summary>
        /// A running service is stopped before its registration is removed. Unlike the install
        /// path, there is no wait for Stopped here.
        /// </summary>
        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            try
            {
                ServiceController controller = new ServiceController(serviceInstaller1.ServiceName);
                if (controller != null && controller.Status == ServiceControllerStatus.Running)
                {
                    controller.Stop();
                }
            }
            catch (Exception ex)
            {
                WindowsService.Log(ex.Message);
            }
        }
    }
}
