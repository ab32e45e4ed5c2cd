/*
 * Item recommendation business logic. Besides the inherited entity operations, it only forwards a
 * database-availability check to ItemCommendDao.
 */
using PelmeRa.Dal.BaseInfo;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// 商品推荐 业务逻辑
    /// </summary>
    public partial class ItemCommendBiz : EntityBiz<ItemCommendBiz, ItemCommend>
    {
        /// <summary>
        /// 数据库能否访问：能则为1，连不上时抛出异常
        /// </summary>
        public virtual int SqlServierIsCanUse()
        {
            return Get<ItemCommendDao>().SqlServierIsCanUse();
        }
    }
}
