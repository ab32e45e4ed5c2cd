/*
 * Reads and rewrites a branch's list of nearby branches in the AroundBranchSetting table. ListAll
 * reads through the DAO, while the delete and insert methods run parameterized SQL on the session.
 */
using System.Data;
using System.Data.SqlClient;
using PelmeRa.Dal.BaseInfo;
using PelmeRa.Model.BaseInfo;
using ZalvoRa.Core;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// 周边机构设置 业务逻辑
    /// </summary>
    public partial class AroundBranchSettingBiz : EntityBiz<AroundBranchSettingBiz, AroundBranchSetting>
    {
        /// <summary>
        /// 机构的周边机构
        /// </summary>
        public virtual DataTable ListAll(string branchId)
        {
            return DbUtil.ConvertTable(Get<AroundBranchSettingDao>().ListAll(branchId));
        }

        public virtual void DeleteAroundBranchSetting(string branchId)
        {
            // Removes every nearby-branch row of the branch. A null id is sent as an empty string,
            // so it matches only rows whose BranchId is empty.
            Session.Execute("delete from AroundBranchSetting where BranchId=@BranchId", new SqlParameter("@BranchId", branchId ?? ""));
        }

        public virtual void AroundBranchInsert(string branchId, string aroundBranchId)
        {
            Session.Execute("insert into AroundBranchSetting (BranchId, AroundBranchId) values (@BranchId, @AroundBranchId)",
                new SqlParameter("@BranchId", branchId ?? ""), new SqlParameter("@AroundBranchId", aroundBranchId ?? ""));
        }
    }
}
