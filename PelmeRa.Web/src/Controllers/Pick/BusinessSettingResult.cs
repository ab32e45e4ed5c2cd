namespace PelmeRa.Web.Controllers.Pick
{
    /// <summary>
    /// The one-value answer ItemPickController.GetBusinessSetting returns (new BusinessSettingResult&lt;bool&gt;(flag)):
    /// the value travels to the page as Data.
    /// </summary>
    public class BusinessSettingResult<T>
    {
        public BusinessSettingResult(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
