/*
 * Collects the data for Vip_Pr_OpenCard: member id and class, card flag, a double deposit,
 * introducer card, password, operation and validity dates, personal details, branch, operator and
 * pay detail.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Vip_Pr_OpenCard")]
    public class VipOpenCard : StoredProc
    {
        public string VipId;
        public string VipClsId;
        public string CardFlag;
        public double Deposit;
        public string IntroduceCard;
        public string Password;
        public string OperDate;
        public string BeginDate;
        public string EndDate;
        public string Name;
        public string BranchId;
        public string Sex;
        public string IdentityCardId;
        public string Mobile;
        public string Birthday;
        public string OperId;
        public string paydetail;

    }
}
