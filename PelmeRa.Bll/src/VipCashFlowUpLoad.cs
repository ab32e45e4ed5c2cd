/*
 * Records a member cash flow for Vip_Pr_VipCashFlowUpLoad, with member id, deposit, balance and
 * return pay as doubles, then operator, branch, date, type and operation type.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Vip_Pr_VipCashFlowUpLoad")]
    public class VipCashFlowUpLoad : StoredProc
    {
        public string VipId;
        public double Deposit;
        public double BalanceAmt;
        public double ReturnPayAmt;

        public string OperId;
        public string OperBranchId;
        public string OperDate;
        public string Type;
        public string OperType;
    }
}
