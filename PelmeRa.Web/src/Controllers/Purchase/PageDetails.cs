namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// Page data holding one value, serialized as { "Details": value } (a named type for what was
    /// an anonymous object).
    /// </summary>
    public class PageDetails<T>
    {
        public PageDetails(T details)
        {
            Details = details;
        }

        public T Details { get; private set; }
    }
}
