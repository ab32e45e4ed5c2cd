/*
 * Fetches VipBaseIntegral lists for a branch and member class at three levels: per item, per item
 * category, and per brand for a given brand id. It also exposes a reset, and every call uses a new
 * VipBaseIntegralDao. The lists are returned without filtering or merging.
 */
using System.Collections.Generic;
using JalnoVo;
using MiraRen;

namespace DorraVik
{
    public class VipBaseIntegralBLL
    {
        public List<VipBaseIntegral> GetVipBaseIntegralItemList(string branchId, string vipClsId)
        {
            VipBaseIntegralDao vipBaseIntegralDao = new VipBaseIntegralDao();
            return vipBaseIntegralDao.GetVipBaseIntegralItemList(branchId, vipClsId);
        }

        public List<VipBaseIntegral> GetVipBaseIntegralItemClsList(string branchId, string vipClsId)
        {
            VipBaseIntegralDao vipBaseIntegralDao = new VipBaseIntegralDao();
            return vipBaseIntegralDao.GetVipBaseIntegralItemClsList(branchId, vipClsId);
        }
        public List<VipBaseIntegral> GetVipBaseIntegralItemBrandList(string branchId, string vipClsId,string brandId)
        {
            VipBaseIntegralDao vipBaseIntegralDao = new VipBaseIntegralDao();
            return vipBaseIntegralDao.GetVipBaseIntegralItemBrandList(branchId, vipClsId, brandId);
        }
        /// <summary>
        /// Takes no arguments and returns nothing, so callers cannot tell from here whether the
        /// reset succeeded.
        /// </summary>
        public void ResetVipBaseIntegral()
        {
            VipBaseIntegralDao vipBaseIntegralDao = new VipBaseIntegralDao();
            vipBaseIntegralDao.ResetVipBaseIntegral();
        }
    }
}
