using LogConfig;

namespace MireLio.Realize
{
    /// <summary>
    /// "...".ToLogFile(): the step trace of the online-order calls, written to the debug log.
    /// </summary>
    internal static class LogFileExtensions
    {
        internal static void ToLogFile(this string message)
        {
            LogHelper.SetDebugLogAsync(message);
        }
    }
}
