/*
 * Maps item categories to branch management scopes through the ItemClsManageScope table, and lists
 * the items a branch may carry through its scope. A category's scopes come from the closest
 * matching category prefix that has scope rows. Saving adds one category-scope row per call, and
 * deleting removes every row for a category.
 */
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    public class ItemClsManageScopeDao : BaseDao
    {
        /// <summary>
        /// 来获取合适对应的商品类别管理范围id以及名字
        /// </summary>
        /// <param name="itemClsId"></param>
        /// <returns></returns>
        public IDataReader GetScopeByItemCls(string itemClsId)
        {
            // Matches the stored ItemClsId that is a prefix of the given id, taking the greatest
            // one. For example, for '010203' with rows for '01' and '0102', both match and
            // descending order picks '0102', then all its scopes are returned. The LEFT JOIN keeps
            // scope ids that have no BranchManageScope row, with a null Name.
            string QuerySql = string.Format(@"SELECT a.ScopeId AS Id,b.Name  FROM 
                        (SELECT ScopeId 
                        FROM ItemClsManageScope WHERE ItemClsId=
                        (select top 1 ItemClsId FROM ItemClsManageScope  where {0} like RTRIM(ItemClsId) + '%' order by ItemClsId desc)) a
                        LEFT JOIN BranchManageScope b ON a.ScopeId  =b.Id    ", SqlUtil.GetSQLValue(itemClsId));
            return Context.GetRecordReader(QuerySql);

        }
        public void Save_Before(string ItemClsId, string ScopeIds)
        {
            string str = "insert into ItemClsManageScope(ItemClsId,ScopeId)" + "values("
                + SqlUtil.GetSQLValue(ItemClsId) + "," + SqlUtil.GetSQLValue(ScopeIds) + ")";
            Context.Execute(str);

        }

        public void delete(string VipClsId)
        {
            string str = "delete from ItemClsManageScope where ItemClsId=" + SqlUtil.GetSQLValue(VipClsId);

            Context.Execute(str);
        }

        public IDataReader GetScopeItemByBranch(string branchId)
        {
            // The left joins mean a branch with no scope or no scope entries still yields one row
            // with a null ItemId, while an unknown branch yields no rows.
            string QuerySql = @"select ItemId from 
                                                Branch b
                                                left join BranchManageScope m on b.ManageScope = m.Id
                                                left join BranchManageScopeEntry me on m.Id = me.ScopeId
                                                where b.Id = @BranchId";
            SqlParameter[] parm = new SqlParameter[]
                {
                    new SqlParameter("@BranchId", SqlDbType.NVarChar)
                };
            // A null Value would leave the parameter unsent, so null is passed as an empty string.
            parm[0].Value = branchId ?? string.Empty;
            return Context.GetRecordReader(QuerySql, parm);
        }
    }
}
