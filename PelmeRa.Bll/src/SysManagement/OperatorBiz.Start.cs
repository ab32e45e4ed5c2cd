/*
 * Supplies what login needs to fill the session user: the operator by code, its roles, the default
 * branch for documents, and the new-customer query grant. Each method is a thin call into Session
 * or OperatorDao, with readers converted to DataTables.
 */
using System.Data;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 操作员 业务逻辑：登录时装入会话用户（Share.UpdateSession、PelmeRaGlobalNewAdapter）所需部分
    /// </summary>
    public partial class OperatorBiz
    {
        /// <summary>
        /// 按操作员编码取操作员，找不到返回null
        /// </summary>
        public virtual Operator SearchByKey(string key)
        {
            // The key is passed to Find as is, without VarToStr.
            return Session.Find<Operator>(key);
        }

        /// <summary>
        /// 操作员所属角色（列RoleId）
        /// </summary>
        public virtual DataTable GetOperRoleRelationByOper(string operId)
        {
            return DbUtil.ConvertTable(Get<OperatorDao>().GetRoleOperRelationByOper(operId));
        }

        /// <summary>
        /// 单据默认分店（列BranchId、BranchName）；查询失败时为null
        /// </summary>
        public virtual DataTable GetBillDefaultBranchByUserId(string operId, string operBranchId, bool systemBusinessInstead)
        {
            IDataReader reader = Get<OperatorDao>().GetBillDefaultBranchByUserId(operId, operBranchId, systemBusinessInstead);
            // A null reader is returned as null instead of being converted, so callers must check
            // before reading rows.
            return reader == null ? null : DbUtil.ConvertTable(reader);
        }

        /// <summary>
        /// 用户是否有新客户查询权限：有则为"1"，否则空白
        /// </summary>
        public virtual string GetUserNewQueryGrant(string userId)
        {
            // The DAO's string is returned unchanged.
            return Get<OperatorDao>().GetUserNewQueryGrant(userId);
        }
    }
}
