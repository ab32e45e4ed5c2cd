/*
 * Gives Vip_Pr_ChangeVipCard a new and an old member id, an operator, a branch and a double
 * EncryptBalance.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Vip_Pr_ChangeVipCard")]
    public class VipChangeCard : StoredProc
    {
        public string NewVipId;
        public string OldVipId;
        public string OperId;
        public string BranchId;
        public double EncryptBalance;
    }
}
