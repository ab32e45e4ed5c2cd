/*
 * Lists the neighbour branches configured for one branch, with both branch names taken from Branch
 * through left joins, so a setting whose branch is missing still appears with a null name. A null
 * branchId is bound as ''.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;

namespace PelmeRa.Dal.BaseInfo
{
    /// <summary>
    /// 周边机构设置 数据持久化
    /// </summary>
    public partial class AroundBranchSettingDao : BaseDao
    {
        /// <summary>
        /// 机构的周边机构(带机构名称)
        /// </summary>
        public IDataReader ListAll(string branchId)
        {
            return Context.GetRecordReader(@"select a.FlowId, a.BranchId, b.Name as BranchName, a.AroundBranchId, c.Name as AroundBranchName
                  from AroundBranchSetting a
                  left join Branch b on b.Id = a.BranchId
                  left join Branch c on c.Id = a.AroundBranchId
                 where a.BranchId = @BranchId", new SqlParameter("@BranchId", branchId ?? ""));
        }
    }
}
