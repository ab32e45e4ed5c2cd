/*
 * Manages which stores an assistant is granted. Grant rows are written to and deleted from
 * AssistantBranchGrant, by assistant or by store, with the values placed in the text through
 * SqlUtil.GetSQLValue. The lookups read OperatorBranchGrant, keyed by OperId. No update member
 * exists, so changing an assistant's stores means deleting by assistant and inserting each store
 * again.
 */
using System;
using System.Data;
using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;


namespace PelmeRa.Dal.Retail
{
    /// <summary>
    /// 营业员门店授权Dao
    /// </summary>
    public class AssistantBranchGrantDao : BaseDao
    {
        #region 营业员门店授权--插入门店营业员数据

        /// <summary>
        /// 营业员门店授权--插入门店营业员数据
        /// </summary>
        public void InsertAssistantBranchGrant(string AssistantId, string BranchId)
        {
            // Writes exactly one pair. No duplicate check is made here, so two calls with the same
            // pair attempt two inserts.
            this.Context.Execute("insert into AssistantBranchGrant(AssistantId,BranchId)" +
                                 "values(" + SqlUtil.GetSQLValue(AssistantId) + "," + SqlUtil.GetSQLValue(BranchId) + ")");
        }

        #endregion

        #region 营业员门店授权--提成重算插入门店id为0(用作操作员提成数据产生)

        /// <summary>
        /// 营业员门店授权--提成重算插入门店id为0
        /// </summary>
        public void InsertAssistantzero(string AssistantId, string BranchId)
        {
            // Runs the same statement as InsertAssistantBranchGrant. Nothing in this method sets
            // the store id to 0; the caller supplies it.
            this.Context.Execute("insert into AssistantBranchGrant(AssistantId,BranchId)" +
                                 "values(" + SqlUtil.GetSQLValue(AssistantId) + "," + SqlUtil.GetSQLValue(BranchId) + ")");
        }

        #endregion

        #region  营业员门店授权--删除门店营业员数据

        /// <summary>
        /// 营业员门店授权--删除门店营业员数据
        /// </summary>
        public void delete(string AssistantId)
        {
            // Clears every store grant of the assistant, not a single pair.
            this.Context.Execute("delete from AssistantBranchGrant where AssistantId=" + SqlUtil.GetSQLValue(AssistantId));
        }

        #endregion

        #region 营业员门店授权--删除门店营业员数据

        /// <summary>
        /// 营业员门店授权--删除门店营业员数据
        /// </summary>
        /// <param name="branchId">门店Id</param>
        public void DeleteByBranchId(string branchId)
        {
            // Counterpart of delete: clears this store's grants for every assistant at once.
            this.Context.Execute("delete from AssistantBranchGrant where BranchId=" + SqlUtil.GetSQLValue(branchId));
        }

        #endregion

        #region 营业员门店授权--根据营业员ID查询数据

        /// <summary>
        /// 营业员门店授权--根据营业员ID查询数据
        /// </summary>
        public IDataReader SelectAssistantBranchGrant(string Id)
        {
            // Returns one BranchId row for each OperatorBranchGrant row whose OperId equals the
            // given id.
            string sql = @"select BranchId from OperatorBranchGrant where OperId=@OperId";

            return this.Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@OperId", Id ?? "") });
        }

        #endregion

        #region 营业员门店授权--确认营业员门店数据库中是否存在

        /// <summary>
        /// 营业员门店授权--确认营业员门店数据库中是否存在
        /// </summary>
        public IDataReader SelectDtByAssistantBranchId(string AssistantId, string BranchId)
        {

            // A row comes back only when this exact OperId and BranchId pair exists, so an empty
            // reader means there is no grant.
            String sql = "select * from OperatorBranchGrant where  OperId=@OperId and BranchId=@BranchId ";

            return this.Context.GetRecordReader(sql, new SqlParameter[]
            {
                new SqlParameter("@OperId", AssistantId ?? ""),
                new SqlParameter("@BranchId", BranchId ?? "")
            });
        }
        #endregion

        #region 营业员门店授权--根据门店ID选择对应的营业员

        /// <summary>
        /// 营业员门店授权--根据门店ID选择对应的营业员
        /// </summary>
        public IDataReader SelectAssistantByBranchId(string branchId)
        {
            // The where clause on b.BranchId discards operators for whom the left join found no
            // grant, so the query behaves like an inner join. Only operators granted the store are
            // returned, one row per matching grant.
            string sql = @"select a.Id,a.Mobile,a.Name,a.Status,b.BranchId from Operator a left join OperatorBranchGrant b on a.Id=b.OperId where b.BranchId=" + SqlUtil.GetSQLValue(branchId);
            //返回门店授权数据集

            return this.Context.GetRecordReader(sql);
        }
        #endregion
    }
}
