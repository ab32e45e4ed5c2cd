/*
 * Answers two yes-or-no grant checks for a branch, one by member class and one by member id for
 * credit. Each check asks a new VipClsBranchGrantDao and returns its answer unchanged.
 */
using JalnoVo;
using MiraRen;

namespace DorraVik
{
    public class VipClsBranchGrantBLL
    {
        public bool IsExistsVipClsBranchGrant(string vipClsId, string branchId)
        {
            VipClsBranchGrantDao vipClsBranchGrantDao = new VipClsBranchGrantDao();
            return vipClsBranchGrantDao.IsExistsVipClsBranchGrant(vipClsId, branchId);
        }

        public bool IsExistsVipCreditBranchGrant(string vipId, string branchId)
        {
            VipClsBranchGrantDao vipClsBranchGrantDao = new VipClsBranchGrantDao();
            return vipClsBranchGrantDao.IsExistsVipCreditBranchGrant(vipId, branchId);
        }
    }
}
