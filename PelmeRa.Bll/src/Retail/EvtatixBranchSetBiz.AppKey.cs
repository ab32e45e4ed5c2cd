/*
 * Stores the given value as the default setting by passing it unchanged to EvtatixBranchSetDao.
 */
using PelmeRa.Dal.Retail;

namespace PelmeRa.Bll.Retail
{
    public partial class EvtatixBranchSetBiz
    {
        /// <summary>
        /// 巷打印AppKey存入系统档案
        /// </summary>
        public virtual void UpdateDefaultSet(string value)
        {
            Get<EvtatixBranchSetDao>().UpdateDefaultSet(value);
        }
    }
}
