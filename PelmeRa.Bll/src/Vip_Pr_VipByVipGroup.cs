/*
 * Holds one member group id string for Vip_Pr_VipByVipGroup and nothing else.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Vip_Pr_VipByVipGroup")]
    public class Vip_Pr_VipByVipGroup : StoredProc
    {
        public string VipGrpId;
    }
}
