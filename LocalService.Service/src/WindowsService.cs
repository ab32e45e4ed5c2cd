/*
 * Windows service that owns two listeners: a WebSocket server on port 19237 and a Web API host on
 * port 19238. Both are built in the constructor, then started in OnStart and stopped in OnStop in
 * the same order. Log is a static helper, also called by the installer, that appends a timestamped
 * line to a fixed file.
 */
using LocalService.Service.WebApi;
using LocalService.Service.WebSocket;
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;

namespace LocalService.Service
{
    partial class WindowsService : ServiceBase
    {
        WebSocketService service = null;
        WebApiBootstrap webApi = null;

        public WindowsService()
        {
            InitializeComponent();
            service = new WebSocketService(19237);
            webApi = new WebApiBootstrap("19238");
        }

        protected override void OnStart(string[] args)
        {
            service.Start();
            webApi.Start();
            Log("Windows服务已启动");
        }

        protected override void OnStop()
        {
            service.Stop();
            webApi.Stop();
            Log("Windows服务已停止");
        }

        public static void Log(string msg)
        {
            string filepath = "C:\\MyServiceLog.txt";
            // FileMode.Append creates the file when it is missing. The file is opened and closed
            // again on every call, so no handle stays open between log lines.
            using (FileStream fs = new FileStream(filepath, FileMode.Append))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine(DateTime.Now.ToString() + msg);
                }
            }

        }
    }
}
