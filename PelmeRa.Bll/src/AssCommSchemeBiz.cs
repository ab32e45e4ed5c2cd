/*
 * Looks up the roles granted to commission schemes that match a caller-built SQL filter, passing
 * the filter unchanged to AssCommSchemeDao and returning its DataTable.
 */
using System.Data;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 提成方案 业务逻辑
    /// </summary>
    public partial class AssCommSchemeBiz : EntityBiz<AssCommSchemeBiz, AssCommScheme>
    {
        /// <summary>
        /// 满足条件的方案已授权的角色
        /// </summary>
        public virtual DataTable GetRoleByCommType(string sqlFilter)
        {
            return Get<AssCommSchemeDao>().GetRoleByCommTypeDao(sqlFilter);
        }
    }
}
