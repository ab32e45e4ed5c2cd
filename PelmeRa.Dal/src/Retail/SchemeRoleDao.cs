/*
 * Reads and clears the role assignments of commission scheme models, where each SchemeRole row
 * links one model to one role. Lookups go by scheme (through SchemeModel.SchemeId), by model, or
 * by model and role, and one fetches a Role row directly. GetRoleInfoDao alone returns a
 * DataTable, built by DbUtil.ConvertTable; the other readers return an IDataReader. One more
 * lookup returns the CommissionSchemeEntry rows of a scheme's models.
 */
using System;
using System.Data;
using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;

namespace PelmeRa.Dal.Retail
{
    public class SchemeRoleDao:BaseDao
    {
        #region 方案管理--根据方案获取角色
        /// <summary>
        /// 方案管理--根据方案获取角色
        /// </summary>
        /// <returns></returns>
        public DataTable GetRoleInfoDao(string SchemeId)
        {
            DataTable resulView = null;
            try
            {
                // The where test on b.SchemeId discards SchemeRole rows whose model row is
                // missing. Only roles of this scheme's models come back, one row per model-role
                // pair.
                string Sql = @"SELECT a.SchemeModelId,
                                                    a.RoleId 
                                                    FROM SchemeRole a 
                                                    LEFT JOIN dbo.SchemeModel b ON a.SchemeModelId = b.Id where b.SchemeId=@SchemeId";
                resulView = DbUtil.ConvertTable(Context.GetRecordReader(Sql, new SqlParameter[] { new SqlParameter("@SchemeId", SchemeId ?? "") }));
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return resulView;

        }
        #endregion

        #region 方案管理--根据角色ID获取角色
        
        /// <summary>
        /// Returns all columns of the Role row whose Id matches.
        /// </summary>
        public IDataReader GetRoleDao(string RoleId)
        {
            IDataReader resulView = null;
            try
            {
                string Sql = @"SELECT * FROM dbo.Role WHERE Id=@RoleId";
                resulView = Context.GetRecordReader(Sql, new SqlParameter[] { new SqlParameter("@RoleId", RoleId ?? "") });
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return resulView;

        }
        #endregion

        #region 方案管理--根据方案模板ID获取角色ID
        /// <summary>
        ///方案管理--根据方案模板ID获取角色ID
        /// </summary>
        /// <returns></returns>
        public IDataReader GetSchemeRoleDao(string ModelId,string RoleId)
        {
            IDataReader resulView = null;
            try
            {
                // A row comes back only when this exact model-role pair exists, so an empty reader
                // means the role is not attached to the model.
                string Sql = @"SELECT * FROM dbo.SchemeRole WHERE SchemeModelId=@ModelId and RoleId=@RoleId";
                resulView = Context.GetRecordReader(Sql, new SqlParameter[]
                {
                    new SqlParameter("@ModelId", ModelId ?? ""),
                    new SqlParameter("@RoleId", RoleId ?? "")
                });
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return resulView;

        }
        #endregion

        #region 方案管理--根据方案ID获取对应角色ID
        
        /// <summary>
        /// Returns the SchemeRole and SchemeModel columns side by side for each role of the
        /// scheme's models. With select * over the join, a column name present in both tables
        /// appears twice.
        /// </summary>
        public IDataReader GetSchemeRoleBySchemeId(string SchemeId)
        {
            IDataReader resulView = null;
            try
            {
                string Sql = @"SELECT * FROM dbo.SchemeRole a 
                                                LEFT JOIN dbo.SchemeModel b ON a.SchemeModelId = b.Id 
                                                WHERE b.SchemeId=@SchemeId";
                resulView = Context.GetRecordReader(Sql, new SqlParameter[] { new SqlParameter("@SchemeId", SchemeId ?? "") });
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return resulView;

        }
        #endregion

        #region 方案管理--删除角色子表 SchemeRole
        /// <summary>
        /// 方案管理--删除角色子表 SchemeRole
        /// </summary>
        /// <param name="ModelId">方案ID</param>
        public void DeleteRole(string ModelId)
        {
            // 进行删除操作
            string Sql = "delete SchemeRole where SchemeModelId = @ModelId";
            // Removes all roles of one model. SchemeModelDao.DeleteModel runs the same statement
            // as its first step.
            Context.Execute(Sql, new SqlParameter[] { new SqlParameter("@ModelId", ModelId ?? "") });
        }
        #endregion

        #region 方案管理--根据方案模板ID获取角色ID
        /// <summary>
        ///方案管理--根据方案模板ID获取角色ID
        /// </summary>
        /// <returns></returns>
        public IDataReader GetRoleByModelDao(string ModelId)
        {
            IDataReader resulView = null;
            try
            {
                // Returns every role row attached to the model, all columns.
                string Sql = @"SELECT * FROM SchemeRole WHERE SchemeModelId=@ModelId";
                resulView = Context.GetRecordReader(Sql, new SqlParameter[] { new SqlParameter("@ModelId", ModelId ?? "") });
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return resulView;

        }
        #endregion

        #region 方案管理--根据方案Id获取方案条目数据
        
        /// <summary>
        /// Returns only the entry columns (a.*) for every model of the scheme. For example, a
        /// scheme with two models of four entries each yields eight rows.
        /// </summary>
        public IDataReader GetCSEntryDao(string SchemeId)
        {
            IDataReader resulView = null;
            try
            {
                string Sql = @"SELECT a.* FROM dbo.CommissionSchemeEntry a LEFT JOIN dbo.SchemeModel b ON a.SchemeModelId = b.Id
LEFT JOIN dbo.CommissionScheme c ON c.Id = b.SchemeId WHERE SchemeId = @SchemeId";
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
