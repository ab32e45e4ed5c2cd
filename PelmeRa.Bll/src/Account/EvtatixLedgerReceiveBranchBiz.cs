/*
 * Exposes the inherited entity operations for ledger receive branch records and adds no logic.
 */
using PelmeRa.Model;
using PelmeRa.Dal;
using PelmeRa.Model.Account;
using LanteTec.Model;
using LanteTec.Bll;
using LanteTec.Dal;

namespace PelmeRa.Bll.Account
{
    public class EvtatixLedgerReceiveBranchBiz : EntityBiz<EvtatixLedgerReceiveBranchBiz, EvtatixLedgerReceiveBranch>
    {
    }
}
