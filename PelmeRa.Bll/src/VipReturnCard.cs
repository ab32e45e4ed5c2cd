/*
 * Supplies member id and, as doubles, deposit, balance, return pay, integral and total
 * consumption, plus operator and branch, to Vip_Pr_ReturnCard.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Vip_Pr_ReturnCard")]
    public class VipReturnCard: StoredProc
    {
        public string VipId;
        public double Deposit;
        public double BalanceAmt;
        public double ReturnPayAmt;
        public double Integral;
        public double TotalConsAmt;
        public string OperId;
        public string OperBranchId;
    }
}
