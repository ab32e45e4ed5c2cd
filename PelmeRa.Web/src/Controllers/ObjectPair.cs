namespace PelmeRa.Web.Controllers
{
    /// <summary>
    /// Two values handed to a page together (SysSettingSearchController.LoadPage: the setting
    /// classes and the settings the user may search). It had no source here; written from that
    /// caller.
    /// </summary>
    public class ObjectPair<TFirst, TSecond>
    {
        public ObjectPair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; private set; }

        public TSecond Second { get; private set; }
    }
}
