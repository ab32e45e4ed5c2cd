/*
 * Card-class kinds: usual, date-limited and time-limited, numbered 0 to 2.
 */
namespace VelleVel.Vip
{
    public enum VipClsCardFlag
    {
        UsualCard = 0,
        DateLimitCard = 1,
        TimeLimitCard = 2,
    }
}
