namespace PelmeRa.Web.Controllers.Delivery
{
    /// <summary>
    /// Outcome of validating or approving a sheet, as ObjResult.Status (1 succeeded, 0 failed).
    /// </summary>
    public static class EntityResult
    {
        public const int FAILURE = 0;
        public const int OK = 1;
    }
}
