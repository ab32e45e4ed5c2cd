// Stand-in for SuperSocket.SocketBase (not served on NuGet): the delegates and CloseReason that
// SuperWebSocket's server events use, as 034's WebSocketService handles them.
namespace SuperSocket.SocketBase
{
    public delegate void SessionHandler<TAppSession>(TAppSession session);

    public delegate void SessionHandler<TAppSession, TParam>(TAppSession session, TParam value);

    /// <summary>Why a session was closed.</summary>
    public enum CloseReason
    {
        Unknown = 0,
        ServerShutdown = 1,
        ClientClosing = 2,
        ServerClosing = 3,
        ApplicationError = 4,
        SocketError = 5,
        TimeOut = 6,
        ProtocolError = 7,
        InternalError = 8
    }
}
