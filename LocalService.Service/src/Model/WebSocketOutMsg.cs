/*
 * Shapes messages sent over the WebSocket: the command type, a result code, the payload and an
 * error message.
 */
namespace LocalService.Service.Model
{
    public class WebSocketOutMsg<T>
    {
        public int code { get; set; }
        public string type { get; set; }
        public T Data { get; set; }

        public string errmsg { get; set; }
    }


    public class WebSocketMsg
    {
        public string type { get; set; }
        public object Data { get; set; }
    }
}
