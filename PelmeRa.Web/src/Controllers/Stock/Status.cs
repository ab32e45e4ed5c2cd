namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// Outcome of a stock sheet action, as ObjResult.Status (1 succeeded, 0 failed).
    /// </summary>
    public enum Status
    {
        Error = 0,
        Ok = 1
    }
}
