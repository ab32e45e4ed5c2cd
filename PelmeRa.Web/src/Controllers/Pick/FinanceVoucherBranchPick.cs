/*
 * Declares a class in the picker namespace that has no members.
 */
namespace PelmeRa.Web.Controllers.Pick
{
    public class FinanceVoucherBranchPick
    {
    }
}
