/*
 * Works on commission scheme models in SchemeModel and their child rows. A delete removes a model
 * together with its role rows and entry rows. Existence and id lookups test whether a SchemeModel
 * value is already used for a store and role, or for a scheme and role. A count supports duplicate
 * checks that leave out the model being edited, and two readers list models, one for a fixed
 * scheme and one for a given scheme.
 */
using System;
using System.Data;
using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;


namespace PelmeRa.Dal.Retail
{
    public class SchemeModelDao : BaseDao
    {
        #region 销提成方案--删除方案

        /// <summary>
        /// 销提成方案--删除方案
        /// </summary>
        public void DeleteModel(string ModelId)
        {
            // 删除子表SchemeRole
            string Sql = "delete SchemeRole where SchemeModelId = @ModelId";
            // Child rows are removed first: SchemeRole, then CommissionSchemeEntry, then the
            // SchemeModel row itself. This way no child row is left pointing at a model that no
            // longer exists, and any foreign key from those tables to SchemeModel is satisfied at
            // each step. The three statements are separate Execute calls.
            Context.Execute(Sql, new SqlParameter[] { new SqlParameter("@ModelId", ModelId ?? "") });

            // 删除条目表CommissionSchemeEntry
            string Sql1 = "delete CommissionSchemeEntry where SchemeModelId = @ModelId";
            Context.Execute(Sql1, new SqlParameter[] { new SqlParameter("@ModelId", ModelId ?? "") });

            // 删除方案表SchemeModel
            string Sql2 = "delete SchemeModel where Id = @ModelId";
            Context.Execute(Sql2, new SqlParameter[] { new SqlParameter("@ModelId", ModelId ?? "") });
        }

        #endregion

        #region 方案管理--获取方案信息

        /// <summary>
        /// 方案管理--获取方案信息
        /// </summary>
        /// <returns></returns>
        public object GetModelInfoByIdDao(string ModelId)
        {
            // Returns the SchemeModel column of the model row with this Id, as an untyped scalar.
            string Sql = "select SchemeModel from SchemeModel where Id = @ModelId";
            return Context.GetScalar(Sql, new SqlParameter[] { new SqlParameter("@ModelId", ModelId ?? "") });
        }

        #endregion

        #region 方案管理--根据方案和门店和角色是否存在

        /// <summary>
        ///方案管理--根据方案和门店和角色是否存在
        /// </summary>
        public object GetModelByBranchAndRole(string SchemeModel, string BranchId,string RoleId)
        {
            // Returns 1 when some model with this SchemeModel value belongs to a scheme whose
            // SchemeBranch includes the store and whose SchemeRole includes the role; otherwise no
            // row comes back. Although the joins are left joins, the where tests on BranchId and
            // RoleId need matched branch and role rows, so the query acts as inner joins.
            string Sql = @"SELECT 1 FROM dbo.SchemeModel a 
                                LEFT JOIN dbo.CommissionScheme b ON a.SchemeId = b.Id 
                                LEFT JOIN dbo.SchemeBranch c ON b.Id = c.SchemeId 
                                LEFT JOIN dbo.SchemeRole d ON a.Id = d.SchemeModelId 
                                WHERE SchemeModel = @SchemeModel AND BranchId = @BranchId AND RoleId=@RoleId";
            object resulView = Context.GetScalar(Sql, new SqlParameter[]
            {
                new SqlParameter("@SchemeModel", SchemeModel ?? ""),
                new SqlParameter("@BranchId", BranchId ?? ""),
                new SqlParameter("@RoleId", RoleId ?? "")
            });
            return resulView;
        }

        #endregion

        #region 方案管理--根据方案和门店和角色获取方案Id
        /// <summary>
        /// 方案管理--根据方案和门店和角色获取方案Id
        /// </summary>
        public object GetSchemeIdByBranchAndRole(string SchemeModel, string BranchId, string RoleId)
        {
            // Uses the same joins and filter as GetModelByBranchAndRole but returns the SchemeId
            // of the first matching model, which tells the caller which scheme already holds the
            // combination.
            string Sql = @"SELECT a.SchemeId FROM dbo.SchemeModel a 
                                LEFT JOIN dbo.CommissionScheme b ON a.SchemeId = b.Id 
                                LEFT JOIN dbo.SchemeBranch c ON b.Id = c.SchemeId 
                                LEFT JOIN dbo.SchemeRole d ON a.Id = d.SchemeModelId 
                                WHERE SchemeModel = @SchemeModel AND BranchId = @BranchId AND RoleId=@RoleId";
            object resulView = Context.GetScalar(Sql, new SqlParameter[]
            {
                new SqlParameter("@SchemeModel", SchemeModel ?? ""),
                new SqlParameter("@BranchId", BranchId ?? ""),
                new SqlParameter("@RoleId", RoleId ?? "")
            });
            return resulView;
        }
        #endregion

        #region 方案管理--根据方案和角色是否存在
        /// <summary>
        ///方案管理--根据方案和角色是否存在
        /// </summary>
        public object GetModelBySchemeAndRole(string SchemeModel, string SchemeId, string RoleId)
        {
            // Checks one scheme's own models without the store link: returns 1 when a model with
            // this SchemeModel value in SchemeId has the role attached.
            string Sql = @"SELECT 1 FROM dbo.SchemeModel a 
                                LEFT JOIN dbo.SchemeRole b ON a.Id = b.SchemeModelId 
                                WHERE SchemeModel = @SchemeModel AND SchemeId = @SchemeId AND RoleId=@RoleId";
            object resulView = Context.GetScalar(Sql, new SqlParameter[]
            {
                new SqlParameter("@SchemeModel", SchemeModel ?? ""),
                new SqlParameter("@SchemeId", SchemeId ?? ""),
                new SqlParameter("@RoleId", RoleId ?? "")
            });
            return resulView;
        }

        #endregion

        #region 方案管理--根据方案提成进行排重查询
        /// <summary>
        ///方案管理--根据方案提成进行排重查询
        /// </summary>
        public object GetModelByWay(string strWays, string RoleId, string ModelId, string BranchId)
        {
            // Counts the commission entries of other models (b.Id <> @ModelId) that have the same
            // SchemeModel value, a matching role and a scheme covering the store. The count is of
            // entry rows, not models, so one other model with three entries gives 3. Leaving out
            // ModelId stops the model being saved from matching itself.
            string Sql = @"SELECT COUNT(*) FROM dbo.CommissionSchemeEntry a 
                                            INNER JOIN dbo.SchemeModel b ON a.SchemeModelId = b.Id 
                                            INNER JOIN dbo.SchemeRole c ON b.Id = c.SchemeModelId
                                            INNER JOIN dbo.SchemeBranch d ON b.SchemeId = d.SchemeId 
                                            WHERE b.SchemeModel = @Ways AND c.RoleId=@RoleId AND b.Id <> @ModelId AND d.BranchId = @BranchId";
            object resulView = Context.GetScalar(Sql, new SqlParameter[]
            {
                new SqlParameter("@Ways", strWays ?? ""),
                new SqlParameter("@RoleId", RoleId ?? ""),
                new SqlParameter("@ModelId", ModelId ?? ""),
                new SqlParameter("@BranchId", BranchId ?? "")
            });
            return resulView;
        }
        #endregion

        #region 方案管理--获取方案模式
        /// <summary>
        /// 方案管理--获取方案模式
        /// </summary>
        public IDataReader GetModelDao()
        {
            IDataReader resulView = null;
            try
            {
                // Filters on a fixed SchemeId literal instead of an argument. string.Format has no
                // placeholders here and returns the text unchanged.
                string Sql = string.Format(@"SELECT * FROM dbo.SchemeModel WHERE SchemeId='123'");
                resulView = Context.GetRecordReader(Sql);
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return resulView;

        }
        #endregion

        #region 方案管理--根据ID获取方案模式
        /// <summary>
        /// 方案管理--根据ID获取方案模式
        /// </summary>
        /// <returns></returns>
        public IDataReader GetModelBySchemeIdDao(string SchemeId)
        {
            IDataReader resulView = null;
            try
            {
                // Returns every column of each model row that belongs to the given scheme.
                string Sql = @"SELECT * FROM dbo.SchemeModel WHERE SchemeId=@SchemeId";
                resulView = Context.GetRecordReader(Sql, new SqlParameter[] { new SqlParameter("@SchemeId", SchemeId ?? "") });
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return resulView;

        }
        #endregion
    }
}
