namespace PelmeRa.Web.Controllers.Promotion
{
    /// <summary>
    /// Outcome of a promotion page action, as ObjResult.Status (1 succeeded, 0 failed).
    /// </summary>
    public enum WebMsgType
    {
        Fail = 0,
        Success = 1
    }
}
