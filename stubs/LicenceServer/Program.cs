// Stand-in for the licence / registration server that the back office (025: AuthAddr, used by
// AuthUtil, EvtatixAuthPlat and the register/clear-data pages) posts to. It always refuses: every
// request (/auth/*, and the platform's /sms/*, /ocr/* calls alike) gets
// {"code":1,"msg":"...","data":null}. It makes no key, holds no licence and passes no check.
using System;
using System.Net;
using System.Text;

namespace LicenceServer
{
    internal static class Program
    {
        private const string Refusal = "{\"code\":1,\"msg\":\"授权服务不可用：本服务拒绝所有授权请求\",\"data\":null}";

        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8091;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("licence stand-in (refusing) on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            Console.WriteLine(context.Request.HttpMethod + " " + path);
            HttpListenerResponse response = context.Response;
            byte[] body = Encoding.UTF8.GetBytes(Refusal);
            response.StatusCode = 200;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
