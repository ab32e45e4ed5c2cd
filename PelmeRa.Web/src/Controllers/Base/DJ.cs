namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// One value handed to the page, which reads it as Data: DictTableController.OnLoadPage hands the dictionary tree to the page as new DJ<DataTable>(tree).
    /// It had no source here; written from those callers.
    /// </summary>
    public class DJ<T>
    {
        public DJ(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
