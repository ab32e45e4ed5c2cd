/*
 * Says whether a card class can take deposits: 0 no, 1 yes.
 */
namespace VelleVel.Vip
{
    public enum VipClsCardSavingFlag
    {
        CannotDeposits =0,
        CanDeposits = 1,
    }
}
