/*
 * Works out which branches a delivery-date setting covers, from ';'-separated branch id strings.
 * SplitIds turns such a string into trimmed, non-empty ids. GetBranchNameByBranchId uses those ids
 * to look up the branches and join their names. IsExistBranchId compares the ids against every
 * other stored setting.
 */
using System.Collections.Generic;
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Model.Delivery;

namespace PelmeRa.Bll.Delivery
{
    /// <summary>
    /// 配送日 业务逻辑
    /// </summary>
    public partial class DeliveryDateBiz : EntityBiz<DeliveryDateBiz, DeliveryDate>
    {
        static List<string> SplitIds(string ids)
        {
            // Null becomes empty, and blanks and stray separators are dropped; for example, " A;
            // ;B;" yields ["A","B"].
            return (ids ?? "").Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }

        /// <summary>
        /// 机构(';' 分隔)的名称, ',' 连接
        /// </summary>
        public virtual string GetBranchNameByBranchId(string branchIds)
        {
            List<string> ids = SplitIds(branchIds);
            if (ids.Count == 0)
            {
                // With no ids there is no lookup, and the result is an empty string.
                return "";
            }
            return string.Join(",", Session.ListIn<Branch>(ids.Cast<object>().ToArray()).Select(b => BaseUtil.VarToStr(b.Name).Trim()));
        }

        /// <summary>
        /// 别的配送日设置是否已覆盖这些机构: 两个都是全部机构(BranchFlag '0'), 或机构有交集
        /// </summary>
        public virtual bool IsExistBranchId(int id, string branchIds, string branchFlag)
        {
            List<string> ids = SplitIds(branchIds);
            foreach (DeliveryDate other in Session.ListAll<DeliveryDate>())
            {
                // Skips the setting being edited, so it never conflicts with itself.
                if (other.Id == id)
                {
                    continue;
                }
                if (branchFlag == "0" && other.BranchFlag == "0")
                {
                    return true;
                }
                // Ids match exactly after trimming, so "a" and "A" count as different branches.
                if (SplitIds(other.BranchId).Intersect(ids).Any())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
