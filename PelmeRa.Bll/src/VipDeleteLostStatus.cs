/*
 * Supplies member, operator, branch and reason strings to Vip_Pr_DeleteLostStatus, using the same
 * fields as VipLostStatus.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Vip_Pr_DeleteLostStatus")]
    public class VipDeleteLostStatus: StoredProc
    {
        public string VipId;
        public string OperId;
        public string BranchId;
        public string Reason;

    }
}
