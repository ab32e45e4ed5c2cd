namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// One value handed to the page, which reads it as Data: the combo-item check returns its ObjResult as new Wrapper<ObjResult>(result).
    /// It had no source here; written from those callers.
    /// </summary>
    public class Wrapper<T>
    {
        public Wrapper(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
