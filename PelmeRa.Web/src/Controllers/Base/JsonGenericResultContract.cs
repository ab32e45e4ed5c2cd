namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// One value handed to the page, which reads it as Data: ItemController's barcode, logistics-code, grade-item and branch-price look-ups return their lists as new JsonGenericResultContract<List<X>>(list).
    /// It had no source here; written from those callers.
    /// </summary>
    public class JsonGenericResultContract<T>
    {
        public JsonGenericResultContract(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
