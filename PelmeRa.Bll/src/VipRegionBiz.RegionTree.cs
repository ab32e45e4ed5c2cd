/*
 * Supports the member region tree: the tree list, lookups by code, and the next code under a
 * parent. Reads go through VipRegionDao and the session.
 */
using System.Data;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    public partial class VipRegionBiz : EntityBiz<VipRegionBiz, VipRegion>
    {
        /// <summary>区域树(strWhere 为附加条件)</summary>
        public virtual DataTable ListForTree(string strWhere)
        {
            return DbUtil.ConvertTable(Get<VipRegionDao>().ListForTree(strWhere));
        }

        /// <summary>是否存在该编码的区域</summary>
        public virtual bool IsExistId(string id)
        {
            return Session.Find<VipRegion>(BaseUtil.VarToStr(id)) != null;
        }

        /// <summary>按编码取区域，没有为 null</summary>
        public virtual VipRegion SearchById(string id)
        {
            // Unlike IsExistId, this returns the region itself; both methods pass id through
            // VarToStr first.
            return Session.Find<VipRegion>(BaseUtil.VarToStr(id));
        }

        /// <summary>上级下的下一个区域编码</summary>
        public virtual string GetMaxId(string parentId, int levelLength)
        {
            return Get<VipRegionDao>().GetMaxId(parentId, levelLength);
        }
    }
}
