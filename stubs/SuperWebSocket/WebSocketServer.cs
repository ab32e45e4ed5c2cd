// Stand-in for SuperWebSocket's WebSocketServer (not served on NuGet): Setup(port), Start, Stop
// and the three session events that 034's WebSocketService uses. The WebSocket protocol itself is
// served by websocket-sharp, listening on every address of the port, as SuperWebSocket's
// Setup(port) does.
using System.Net;
using SuperSocket.SocketBase;

namespace SuperWebSocket
{
    public class WebSocketServer
    {
        private WebSocketSharp.Server.WebSocketServer server;

        public event SessionHandler<WebSocketSession, string> NewMessageReceived;
        public event SessionHandler<WebSocketSession> NewSessionConnected;
        public event SessionHandler<WebSocketSession, CloseReason> SessionClosed;

        public bool Setup(int port)
        {
            if (port <= 0 || port > 65535)
            {
                return false;
            }
            server = new WebSocketSharp.Server.WebSocketServer(IPAddress.Any, port);
            server.AddWebSocketService<WebSocketSession>("/", () => new WebSocketSession(this));
            return true;
        }

        public bool Start()
        {
            server.Start();
            return server.IsListening;
        }

        public void Stop()
        {
            if (server != null && server.IsListening)
            {
                server.Stop();
            }
        }

        internal void OnConnected(WebSocketSession session)
        {
            NewSessionConnected?.Invoke(session);
        }

        internal void OnMessage(WebSocketSession session, string message)
        {
            NewMessageReceived?.Invoke(session, message);
        }

        internal void OnClosed(WebSocketSession session, CloseReason reason)
        {
            SessionClosed?.Invoke(session, reason);
        }
    }
}
