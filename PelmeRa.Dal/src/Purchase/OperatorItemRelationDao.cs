/*
 * Reads and maintains OperatorItemRelation rows, which tie operators to branches and items.
 * ListForTree returns a two-level tree. Branch nodes have Id 'P'+BranchId, an empty ParentId and a
 * count of operators. Operator nodes follow, and their ParentId points at the branch node. Both
 * levels are limited to the branch set that Sys_Fn_Select_OperatorBranch returns for the user. The
 * count helpers and the delete use parameters, and null arguments are sent as empty strings.
 */
using System.Data;
using System.Linq;
using PelmeRa.Model.Purchase;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;
namespace PelmeRa.Dal.Purchase
{
    public class OperatorItemRelationDao : BaseDao
    {
        /// <summary>
        /// 获取管理的商品信息
        /// </summary>
        /// <param name="userNo">员工id</param>
        /// <returns></returns>
        public IDataReader ListForTree(string userNo)
        {
            // The inner query first collapses relations to one row per operator and branch, so the
            // outer COUNT(*) counts operators, not items. For example, operator A with three items
            // and operator B with one item in the same branch give count 2. In the second half, an
            // operator related to two branches appears under both parent nodes, and appears only
            // if the operator's own Operator.BranchId is also in the user's branch set.
            string sql = string.Format(
                                            @"   SELECT  'P'+a.BranchId Id ,
                                                    b.Name ,
                                                    '' ParentId ,
                                                    COUNT(*) count
                                            FROM    ( SELECT    OperId ,
                                                                BranchId
                                                        FROM    OperatorItemRelation
                                                        WHERE   BranchId IN (select * from Sys_Fn_Select_OperatorBranch({0}))
                                                        GROUP BY  OperId ,
                                                                BranchId
                                                    ) a
                                                    LEFT JOIN dbo.Branch b ON a.BranchId = b.Id
                                            GROUP BY a.BranchId ,
                                                    b.Name
                                            UNION ALL
                                            SELECT  a.OperId Id ,
                                                    b.Name ,
                                                    'P'+a.BranchId ParentId ,
                                                    NULL count
                                            FROM    dbo.OperatorItemRelation a
                                                    LEFT JOIN dbo.Operator b ON a.OperId = b.Id
                                            WHERE   a.BranchId IN (select * from Sys_Fn_Select_OperatorBranch({0}))
                                                    AND b.BranchId IN (select * from Sys_Fn_Select_OperatorBranch({0}))
                                            GROUP BY a.OperId ,
                                                    a.BranchId ,
                                                    b.Name"
                                                , SqlUtil.GetSQLValue(userNo));
            return Context.GetRecordReader(sql);
        }
        public void Save(string sql)
        {
            // The statement runs as given, with a null parameter array.
            Context.Execute(sql, null);
        }
        /// <summary>
        /// 是否已经存在员工ID和分店ID
        /// </summary>
        /// <param name="operId">员工ID</param>
        /// <param name="branchId">分店Id</param>
        /// <returns></returns>
        public int IsExistOperIdAndBranchId(string operId, string branchId)
        {
            // Counts the operator's relations in branches other than branchId; a non-zero result
            // means the operator is already linked to another branch.
            string sql = "SELECT COUNT(*) FROM OperatorItemRelation WHERE OperId = @OperId AND BranchId <> @BranchId";
            return BaseUtil.VarToInt(Context.GetScalar(sql,
                new SqlParameter("@OperId", operId ?? ""),
                new SqlParameter("@BranchId", branchId ?? "")));
        }
        /// <summary>
        /// 是否已经存在员工ID
        /// </summary>
        /// <param name="operId">员工ID</param>
        /// <returns></returns>
        public int IsExistOperId(string operId)
        {
            string sql = "SELECT COUNT(*) FROM OperatorItemRelation WHERE OperId = @OperId";
            // Counts every relation of the operator in any branch; zero means the operator has no
            // rows yet.
            return BaseUtil.VarToInt(Context.GetScalar(sql, new SqlParameter("@OperId", operId ?? "")));
        }
        /// <summary>
        /// 是否已经存分店ID和商品ID
        /// </summary>
        public int IsExistBranchIdAndItemId(string branchId, string itemId)
        {
            // Counts rows for the branch and item pair whatever the operator is, and returns the
            // count itself, not a flag.
            string sql = "SELECT COUNT(*) FROM OperatorItemRelation WHERE branchId = @BranchId AND itemId = @ItemId";
            return BaseUtil.VarToInt(Context.GetScalar(sql,
                new SqlParameter("@BranchId", branchId ?? ""),
                new SqlParameter("@ItemId", itemId ?? "")));
        }
        /// <summary>
        /// 根据员工ID删除数据
        /// </summary>
        /// <param name="operId"></param>
        public void DeleteOperId(string operId)
        {
            string sql = "DELETE FROM OperatorItemRelation WHERE OperId = @OperId";
            // Removes all of the operator's relations across every branch.
            Context.Execute(sql, new SqlParameter("@OperId", operId ?? ""));
        }
    }
}
