/*
 * Supplies member, operator, branch and reason strings to Vip_Pr_LostStatus, with the same fields
 * as VipDeleteLostStatus.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Vip_Pr_LostStatus")]
    public class VipLostStatus: StoredProc
    {
        public string VipId;
        public string OperId;
        public string BranchId;
        public string Reason;
        
    }
}
