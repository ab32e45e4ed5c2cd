namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// The one-value answer ItemPickController.GetBusinessSetting returns (new ha&lt;bool&gt;(flag)):
    /// the value travels to the page as Data. It had no source here; written from that caller.
    /// </summary>
    public class ha<T>
    {
        public ha(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
