/*
 * Checks, deletion by merchant number and counting for UnionPay merchants, each passed directly to
 * UnionPayMerchantDao. Delete overrides the base entity deletion.
 */
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Dal.SysManagement;

namespace PelmeRa.Bll.SysManagement
{
    public class UnionPayMerchantBiz : EntityBiz<UnionPayMerchantBiz, UnionPayMerchant> 
    {
        public virtual bool IsExistId(string id)
        {
            return Get<UnionPayMerchantDao>().IsExistId(id);
        }

        #region 根据商户号删除
        public override void Delete(string key)
        {
            Get<UnionPayMerchantDao>().Delete(key);
        }
        #endregion

        public virtual int UnionPayMerchantCount()
        {
            return Get<UnionPayMerchantDao>().UnionPayMerchantCount();
        }
    }
}
