/*
 * Reads and maintains per-store settings in EvtatixBranchSet, where a row with BranchId '*' is
 * kept apart from real stores. Lookups join Branch for the store name and leave out the '*' row
 * unless a store id is given. Writes either clear the whole table, update EvtatixCustKey on the
 * '*' row, or stamp a store's MaxItemFlowId with the current highest ItemTracing FlowId.
 */
using System;
using System.Data;
using LanteTec.Bll;
using LanteTec.Dal;
using System.Data.SqlClient;



namespace PelmeRa.Dal.Retail
{
    /// <summary>
    /// 门店设置Dao
    /// </summary>
    public class EvtatixBranchSetDao : BaseDao
    {
        #region 新淘电设置--查询门店设置信息

        /// <summary>
        /// 新淘电设置--查询门店设置信息
        /// </summary>
        public IDataReader GetEvtatixBranchSetData(string BranchId)
        {
            IDataReader resulView = null;
            try
            {
                string strWhere = "";
                // With no store id, every row except the '*' row is returned; with an id, only
                // that store's rows are returned. The @BranchId parameter is supplied in both
                // cases, although the first fragment does not use it.
                if (string.IsNullOrEmpty(BranchId))
                {
                    strWhere = " and BranchId!='*'";
                }
                else
                {
                    strWhere = " and BranchId=@BranchId";
                }
                // strWhere is one of two fixed fragments, so string.Format inserts no caller text.
                // Isnull makes EvtatixTakeOut read '0' when it is unset, and BranchName puts the
                // id in front of the name, as in '[S01] Main'.
                string Sql = string.Format(@"SELECT BranchId,'['+BranchId+'] '+Branch.Name BranchName,EvtatixCustID,EvtatixCustKey,EvtatixReturnKey,
		EvtatixBranchId,EvtatixProxyIP,EvtatixProxyPort,EvtatixDefaultType,EvtatixShowUnCheap,EvtatixCustBranchId,POSId,Isnull(EvtatixTakeOut,'0') EvtatixTakeOut,MaxItemFlowId,EvtatixBranchSet.LedgerCardId FROM EvtatixBranchSet left join Branch on EvtatixBranchSet.BranchId=Branch.Id WHERE 1=1 {0}", strWhere);
                resulView = Context.GetRecordReader(Sql, new SqlParameter[] { new SqlParameter("@BranchId", BranchId ?? "") });
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return resulView;
        }
        #endregion

        #region 销售管理--获取Xdd参数设置信息
        /// <summary>
        /// 销售管理--获取Xdd参数设置信息
        /// </summary>
        /// <returns></returns>
        public IDataReader GetEvtatixBranchSetDataList()
        {
            // The temp table #tempDisbData keeps one row per BranchId: the row with the lowest
            // POSId (row_number = 1 in POSId order). LedgerCardEnable is '1' only on that row, so
            // a store with POS 01 and 02 gets '1' on 01 and '0' on 02. A null POSId sorts first
            // and then fails the equality test, so such a store gets '0' on every row. The case
            // expressions turn codes into display names and give null for unlisted codes, except
            // EvtatixTakeOutName, which falls back to '否'.
            string Sql = @"
select  BranchId EditBranchId,POSId EditbPosId  into #tempDisbData from (
select row_number() over(partition by [BranchId] order by [POSId]) rowId,BranchId,POSId from EvtatixBranchSet
) t where t.rowId = 1 ;
SELECT BranchId,Branch.Name BranchName,EvtatixCustID,EvtatixCustKey,EvtatixReturnKey,
		EvtatixBranchId,EvtatixProxyIP,EvtatixProxyPort,EvtatixDefaultType,case when EvtatixDefaultType='0' then '显示全部' 
                when EvtatixDefaultType='1' then '显示条码'
                when EvtatixDefaultType='2' then '显示二维码'
               end EvtatixDefaultTypeName,EvtatixShowUnCheap,case when EvtatixShowUnCheap='0' then '不显示' 
                when EvtatixShowUnCheap='1' then '显示'
              end EvtatixShowUnCheapName,EvtatixCustBranchId,isnull(POSId,'') POSId,
        Isnull(EvtatixTakeOut,'0') EvtatixTakeOut,case when Isnull(EvtatixTakeOut,'0')='1' then '是' 
                else '否'end EvtatixTakeOutName
        ,MaxItemFlowId,EvtatixBranchSet.LedgerCardId,(case when EvtatixBranchSet.BranchId = tp.EditBranchId and EvtatixBranchSet.PosId = tp.EditbPosId then '1' else '0' end) LedgerCardEnable
                        FROM EvtatixBranchSet left join Branch on EvtatixBranchSet.BranchId=Branch.Id 
    left join #tempDisbData tp on EvtatixBranchSet.BranchId = tp.EditBranchId
    where BranchId!='*' order by BranchId,POSId ";
            return Context.GetRecordReader(Sql);

        }
        #endregion

        #region 新淘电设置--删除门店设置信息

        /// <summary>
        /// 新淘电设置--删除门店设置信息
        /// </summary>
        public void DeleteEvtatixBranchSet()
        {
            // Deletes every row, the '*' row included, because the statement has no filter.
            string Sql = @"DELETE FROM dbo.EvtatixBranchSet";

            try
            {
                Context.Execute(Sql);
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        #endregion

        #region 新淘电设置--修改默认设置
        /// <summary>
        /// 新淘电设置--修改默认设置
        /// </summary>
        public void UpdateDefaultSet(string value)
        {
            // Only the '*' row changes; per-store rows keep their own EvtatixCustKey.
            string Sql = @"update EvtatixBranchSet set EvtatixCustKey=@Value where BranchId='*'";
            try
            {
                Context.Execute(Sql, new SqlParameter[] { new SqlParameter("@Value", value ?? "") });
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        #endregion

        #region 新淘电设置--修改增量序列号

        /// <summary>
        /// 新淘电设置--修改增量序列号
        /// </summary>
        public void UpdateMaxFlowId(string BranchId, string EvtatixCustID, string POSId)
        {
            // Sets MaxItemFlowId to the highest FlowId currently in ItemTracing, or to null when
            // that table is empty. Isnull(POSId,'') lets an empty or null POSId argument match
            // rows whose stored POSId is null.
            string strSql = "update EvtatixBranchSet set MaxItemFlowId = (select Max(FlowId) from ItemTracing) where BranchId = @BranchId and EvtatixCustID = @EvtatixCustID and Isnull(POSId,'') = @POSId";
            Context.Execute(strSql, new SqlParameter[]
            {
                new SqlParameter("@BranchId", BranchId ?? ""),
                new SqlParameter("@EvtatixCustID", EvtatixCustID ?? ""),
                new SqlParameter("@POSId", POSId ?? "")
            });
        }

        #endregion

    }
}
