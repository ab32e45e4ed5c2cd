/*
 * Checks branch-group records for an existing Id or a Name already used by another group through
 * Session.SearchBy, and reads a group's description through BranchDao.
 */
using System;
using PelmeRa.Model;
using PelmeRa.Dal.BaseInfo;

using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;

namespace PelmeRa.Bll
{
    public class BranchGroupBiz : EntityBiz<BranchGroupBiz, BranchGroup>
    {
        /// <summary>
        /// 判断机构分组编码是否存在
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            BranchGroup br = this.Session.SearchBy<BranchGroup>("Id", new object[] { id });
            if (br != null && BaseUtil.VarToStr(br.Id) != "")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断机构分组名称是否存在
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);

            BranchGroup br = this.Session.SearchBy<BranchGroup>("Name", new object[] { name });
            // A name held by the same Id, compared case-insensitively, is not a conflict, so
            // re-saving an edited group under its own name passes.
            if (br != null && BaseUtil.VarToStr(br.Id) != "" && BaseUtil.VarToStr(br.Id).ToLower() != BaseUtil.VarToStr(id).ToLower())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取机构分组的描述
        /// </summary>
        public virtual string getIdBy_BranchGroup(string BranchGroupId)
        {
            // This lookup goes through BranchDao, not a group-specific DAO.
            return Get<BranchDao>().getIdBy_BranchGroup(BranchGroupId);
        }
    }
}
