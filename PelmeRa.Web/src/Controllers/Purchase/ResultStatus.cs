namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// Outcome of a sheet-generating action, as ObjResult.Status (1 succeeded, 0 failed).
    /// </summary>
    public enum ResultStatus
    {
        Failed = 0,
        Success = 1
    }
}
