/*
 * Empty base class shared by the three transfer request bodies; it has no fields of its own.
 */
namespace PelmeRa.Model.EvtatixLedger
{
    public class EvtatixLedgerSetInfoParentBody
    {
        public EvtatixLedgerSetInfoParentBody()
        {
        }
    }
}
