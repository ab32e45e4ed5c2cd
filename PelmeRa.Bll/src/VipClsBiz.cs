/*
 * Resolves a ';'-separated list of member level codes to their names by delegating to VipClsDao.
 */
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 会员级别 业务逻辑
    /// </summary>
    public partial class VipClsBiz : EntityBiz<VipClsBiz, VipCls>
    {
        /// <summary>
        /// 会员级别编码（以';'分隔）的名称，以';'分隔
        /// </summary>
        public virtual string GetVipClsNames(string vipClsIds)
        {
            return Get<VipClsDao>().GetVipClsNames(vipClsIds);
        }
    }
}
