/*
 * Customer-region maintenance: code and name uniqueness checks, lookup by code, the next child
 * code under a parent, the child-region tree, and a delete check through the CheckDelete procedure
 * with type CustomerRegion.
 */
using System.Data;
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Dal.Sale;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 客户区域 业务逻辑
    /// </summary>
    public partial class CustomerRegionBiz : EntityBiz<CustomerRegionBiz, CustomerRegion>
    {
        /// <summary>
        /// 区域编码是否已存在
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<CustomerRegion>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 其他区域是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            // Any region with this name whose code differs case-insensitively from id counts as a
            // clash, so saving a region under its own name passes.
            return Session.ListBy<CustomerRegion>("Name", BaseUtil.VarToStr(name))
                .Any(c => BaseUtil.VarToStr(c.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }

        /// <summary>
        /// 按编码查区域, 无则 null
        /// </summary>
        public virtual CustomerRegion SearchById(string id)
        {
            // The code is normalized with VarToStr before Session.Find.
            return Session.Find<CustomerRegion>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 上级区域下的下一个编码
        /// </summary>
        public virtual string GetMaxId(string parentId, int levelLength)
        {
            // parentId and levelLength go to the DAO unchanged, and the DAO computes the code.
            return Get<CustomerRegionDao>().GetMaxId(parentId, levelLength);
        }

        /// <summary>
        /// 某上级区域的下级区域树
        /// </summary>
        public virtual DataTable ListForTree(string parentId)
        {
            return DbUtil.ConvertTable(Get<CustomerRegionDao>().ListForTree(parentId));
        }

        /// <summary>
        /// 检查客户区域能否删除
        /// </summary>
        public virtual bool CheckDelete(string key, out string msg)
        {
            msg = string.Empty;
            CheckDelete cd = new CheckDelete();
            cd.Type = "CustomerRegion";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            // RetParm -1 means the region is in use, so false is returned with a message naming
            // the key.
            if (cd.RetParm == -1)
            {
                msg = "客户区域[" + key + "]已在业务中被使用，不能删除!";
                return false;
            }
            return true;
        }
    }
}
