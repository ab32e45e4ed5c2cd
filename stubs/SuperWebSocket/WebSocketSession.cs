// Stand-in for SuperWebSocket's WebSocketSession (not served on NuGet): SessionID and Send(string)
// as 034 uses them; one session per connected client, hosted by websocket-sharp.
using SuperSocket.SocketBase;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace SuperWebSocket
{
    public class WebSocketSession : WebSocketBehavior
    {
        private readonly WebSocketServer server;

        public WebSocketSession(WebSocketServer server)
        {
            this.server = server;
        }

        public string SessionID
        {
            get { return ID; }
        }

        public new void Send(string message)
        {
            base.Send(message);
        }

        protected override void OnOpen()
        {
            server.OnConnected(this);
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            // Binary frames are dropped here, whereas SuperWebSocket passes binary data on through
            // its server's separate data-received event.
            if (e.IsText)
            {
                server.OnMessage(this, e.Data);
            }
        }

        protected override void OnClose(CloseEventArgs e)
        {
            server.OnClosed(this, e.Code == (ushort)CloseStatusCode.Normal || e.Code == (ushort)CloseStatusCode.Away
                ? CloseReason.ClientClosing : CloseReason.ProtocolError);
        }
    }
}
