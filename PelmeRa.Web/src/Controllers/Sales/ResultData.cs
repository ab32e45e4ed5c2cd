namespace PelmeRa.Web.Controllers.Sales
{
    /// <summary>
    /// Result data holding one value, serialized as { "data": value } (a named type for what was
    /// an anonymous object).
    /// </summary>
    public class ResultData<T>
    {
        public ResultData(T data)
        {
            this.data = data;
        }

        public T data { get; private set; }
    }
}
