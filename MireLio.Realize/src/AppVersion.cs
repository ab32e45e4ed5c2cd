/*
 * Exposes a fixed version string for this service assembly.
 */
namespace MireLio.Realize
{
    public class AppVersion
    {
        public string CurrentVersion
        {
            get { return "V9.2013.12.26.01"; }
        }
    }
}
