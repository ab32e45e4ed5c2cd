namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// Page data holding one value, serialized as { "Details": value } (a named type for what was
    /// an anonymous object).
    /// </summary>
    public class dq<T>
    {
        public dq(T details)
        {
            Details = details;
        }

        public T Details { get; private set; }
    }
}
