namespace PelmeRa.Web.Controllers.Vip
{
    /// <summary>
    /// Outcome of a VIP tree page's save or delete, as ObjResult.Status (1 succeeded, 0 failed).
    /// </summary>
    public enum ResultType
    {
        Fail = 0,
        Success = 1
    }

    /// <summary>
    /// A loaded record handed to the page as a result: Status 1 and the record in Data.
    /// </summary>
    public class XResult<T> : PelmeRa.Web.Models.ObjResult
    {
        public XResult(T data)
        {
            Status = 1;
            Data = data;
        }
    }
}
