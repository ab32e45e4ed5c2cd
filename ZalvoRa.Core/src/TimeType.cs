/*
 * Lists time units from year down to second, largest first.
 */
namespace ZalvoRa.Core
{
    public enum TimeType
    {
        Year,
        Month,
        Day,
        Hour,
        Minute,
        Second,
    }
}
