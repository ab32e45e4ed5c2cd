/*
 * Checks supplier-region codes and names for the region form, and passes next-code lookup and tree
 * listing to SupplierRegionDao. A name clash means a region with a different id already has that
 * name.
 */
using System.Data;
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 供应商区域 业务逻辑
    /// </summary>
    public partial class SupplierRegionBiz : EntityBiz<SupplierRegionBiz, SupplierRegion>
    {
        /// <summary>
        /// 区域编码是否已存在
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            // An id that is empty after VarToStr returns false without querying the session.
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<SupplierRegion>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 其他区域是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            // Ids are compared after ToLower, so "R01" and "r01" are the same region; an empty id
            // clashes with every region of that name.
            return Session.ListBy<SupplierRegion>("Name", BaseUtil.VarToStr(name))
                .Any(s => BaseUtil.VarToStr(s.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }

        /// <summary>
        /// 上级区域下的下一个编码
        /// </summary>
        public virtual string GetMaxId(string parentId, int levelLength)
        {
            // parentId and levelLength go to the DAO unchanged, and its result is returned as is.
            return Get<SupplierRegionDao>().GetMaxId(parentId, levelLength);
        }

        /// <summary>
        /// 区域树
        /// </summary>
        public virtual DataTable ListForTree(string where)
        {
            // The where text is handed to the DAO as given, and the reader is turned into a
            // DataTable.
            return DbUtil.ConvertTable(Get<SupplierRegionDao>().ListForTree(where));
        }
    }
}
