/*
 * Generic result envelope with a status code, a payload of type T and a message, exposed as
 * lowercase properties over private fields.
 */
namespace TellaVan.HttpCleint
{
    //http调用返回结果集
    public class HttpResult<T>
    {
        private int _Code;
        private T _Data;
        private string _Msg;
        public int code {
            get {
                return _Code;
            }
            set {
                _Code = value;
            }
        }
        public T data
        {
            get
            {
                return _Data;
            }
            set
            {
                _Data = value;
            }
        }
        public string msg
        {
            get
            {
                return _Msg;
            }
            set
            {
                _Msg = value;
            }
        }
    }
}
