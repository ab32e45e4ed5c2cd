/*
 * Runs a SuperWebSocket server on a given port and turns JSON text messages into reflective calls
 * on WebSocketController. The literal "1" is a heartbeat and is dropped. Any other text is
 * deserialized into a WebSocketMsg on a thread-pool task, and its type field names a public
 * method. That method is invoked on a new controller with Data, and the serialized return value is
 * sent back to the same session. Failures are logged and nothing is sent to the client.
 */
using log4net;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace LocalService.Service.WebSocket
{
    public class WebSocketService
    {
        private int fPort = 0;
        private SuperWebSocket.WebSocketServer ws = null;
        private ILog log = null;

        public WebSocketService(int port)
        {
            log = LogManager.GetLogger(this.GetType());
            fPort = port;
            ws = new SuperWebSocket.WebSocketServer();
            ws.NewMessageReceived += Ws_NewMessageReceived;
            ws.NewSessionConnected += Ws_NewSessionConnected;
            ws.SessionClosed += Ws_SessionClosed;
        }

        private void Ws_NewMessageReceived(SuperWebSocket.WebSocketSession session, string value)
        {
            if ("1".Equals(value))
            {
                //心跳包
                return;
            }
            log.Info("websocket服务接收消息：" + value);
            // Work moves off the socket's receive callback into a task, so a slow controller
            // method does not hold up further messages. Replies can therefore leave in a different
            // order than their requests arrived.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The as cast gives null when the JSON is the literal null, and
                    // NewMessageReceived handles that null by logging and returning.
                    var msg = Newtonsoft.Json.JsonConvert.DeserializeObject(value, typeof(Model.WebSocketMsg)) as Model.WebSocketMsg;
                    this.NewMessageReceived(session, msg);
                }
                catch (Exception ex)
                {
                    log.Error("Ws_NewMessageReceived", ex);
                }
            });
        }

        private void NewMessageReceived(SuperWebSocket.WebSocketSession session, Model.WebSocketMsg msg)
        {
            if (msg == null || string.IsNullOrEmpty(msg.type))
            {
                log.Info("找不到类型：" + (msg == null ? null : msg.type));
                return;
            }
            try
            {
                // A fresh controller is created for every message, so no instance state carries
                // over from one message to the next.
                var ctx = Activator.CreateInstance(typeof(Service.WebSocketController));
                // GetMethod(string) finds only public methods and throws AmbiguousMatchException
                // for an overloaded name. That exception lands in the catch below.
                var meth = typeof(Service.WebSocketController).GetMethod(msg.type);
                if (meth == null)
                {
                    log.Info("无法找到方法：" + msg.type);
                    return;
                }
                log.Info("meth：" + meth.Name);

                // The method must take exactly one parameter that accepts msg.Data, or Invoke
                // throws. Exceptions raised inside the method arrive wrapped in
                // TargetInvocationException.
                var ret = meth.Invoke(ctx, new object[] { msg.Data });
                log.Info("Ret：" + ret.GetType().Name);
                //发送
                string sendmsg = Newtonsoft.Json.JsonConvert.SerializeObject(ret);

                log.Info("websocket服务返回消息：" + sendmsg);
                session.Send(sendmsg);
            }
            catch (Exception ex)
            {
                log.Error("NewMessageReceived", ex);
            }
        }

        private void Ws_NewSessionConnected(SuperWebSocket.WebSocketSession session)
        {
            //websocket服务有客户连接
            log.Info("websocket服务有客户连接：" + session.SessionID);
        }

        private void Ws_SessionClosed(SuperWebSocket.WebSocketSession session, SuperSocket.SocketBase.CloseReason value)
        {
            //websocket服务有客户断开链接
            log.Info("websocket服务有客户断开链接：" + session.SessionID);
        }

        public void Stop()
        {
            log.Info("websocket服务已停止  1");

            this.ws.Stop();

            log.Info("websocket服务已停止   2");
        }

        public void Start()
        {
            log.Info("websocket服务已启动  1");
            // Start runs only when Setup binds the port. If Setup returns false the server stays
            // down, but the final log line is still written.
            if (ws.Setup(fPort))
            {
                log.Info("ws.Start() ");
                ws.Start();
            }
            log.Info("websocket服务已启动  2");
        }
    }
}
