/*
 * Branch operations around UnionPay: counting the branches that use it, checking one branch, and
 * saving its authorisation, all passed to SysBranchDao.
 */
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model.SysManagement;
using PelmeRa.Dal.SysManagement;

namespace PelmeRa.Bll.SysManagement
{
    public class SysBranchBiz : EntityBiz<SysBranchBiz, SysBranch>
    {         
        public virtual int UseUnionPayCount()
        {
            return Get<SysBranchDao>().UseUnionPayCount();
        }

        public virtual bool existsUnionPay(string branchId)
        {
            return Get<SysBranchDao>().existsUnionPay(branchId);
        }

        public virtual void SaveAuthUnionPay(string branchId,string unionPayFlag,string authBelongOperId,string authMemo)
        {
            Get<SysBranchDao>().SaveAuthUnionPay(branchId, unionPayFlag, authBelongOperId, authMemo);
        }
        public override void Delete(string key)
        {
            // Delete removes nothing itself. It calls SaveAuthUnionPay for the key with flag "1"
            // and an empty operator and memo.
            Get<SysBranchDao>().SaveAuthUnionPay(key, "1", "", "");
        }
    }
}
