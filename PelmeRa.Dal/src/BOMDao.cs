/*
 * Reads and writes BOM headers and their BOMEntry detail rows through Context. Header lookups by
 * id, by name or by a caller-supplied filter each return an IDataReader over Id, Name and Memo.
 * GetEntryinfoBySheetId joins each detail row to its item and to the stock of one branch.
 * DeleteEntry removes a sheet's entries, and AddEntry runs insert SQL that the caller has already
 * built. Neither call opens a transaction of its own, and every method passes any exception from
 * Context on to the caller.
 */
using System;
using System.Data;
using LanteTec.Dal;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    /// <summary>
    /// BOM数据操作层接口类
    /// </summary>
    public class BOMDao:BaseDao
    {
        /// <summary>
        /// 删除子类
        /// </summary>
        /// <param name="sheetID">sheetID单号</param>
        /// <returns>成功标识</returns>
        public bool DeleteEntry(string sheetID)
        {
            // Stays false when no BOMEntry row matched, so false means there was nothing to delete
            // rather than an error; failures arrive as exceptions instead.
            bool ret = false;
            try
            {
                // Removes every entry of the sheet in one statement; a null sheetID is bound as an
                // empty string and so only matches entries whose SheetId is empty.
                string sql = @" DELETE BOMEntry WHERE SheetId=@SheetId ";
                ret = Context.Execute(sql, new SqlParameter[] { new SqlParameter("@SheetId", sheetID ?? string.Empty) }) > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// 添加子类
        /// </summary>
        /// <param name="SQL">组合好的SQL</param>
        /// <returns>影响的行数</returns>
        public int AddEntry(string SQL)
        {
            int ret = 0;
            try
            {
                // The SQL arrives fully composed by the caller and runs as it is, with no
                // parameters; the result is Execute's affected-row count, 0 when nothing matched.
                ret = Context.Execute(SQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// 根据BOM单ID获取BOM单信息
        /// </summary>
        /// <param name="sheetId">单号</param>
        /// <returns>IDataReader对象</returns>
        public IDataReader GetBOMInfoById(string sheetId)
        {
            IDataReader dr;
            try
            {
                string sql = @"SELECT  A.Id
                                                       ,A.Name     
		                                               ,A.Memo
		                                               FROM BOM A
		                                               WHERE A.Id=@SheetId";
                dr = this.Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@SheetId", sheetId ?? string.Empty) });
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return dr;
        }
        
        /// <summary>
        /// 根据BOM单名称获取BOM单信息
        /// </summary>
        /// <param name="sheetId">BOM单名称</param>
        /// <returns>IDataReader对象</returns>
        public IDataReader GetBOMInfoByName(string sheetId)
        {
            IDataReader dr;
            try
            {
                string sql = @"SELECT  A.Id
                                                       ,A.Name     
		                                               ,A.Memo
		                                               FROM BOM A
		                                               WHERE A.Name=@Name";
                dr = this.Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@Name", sheetId ?? string.Empty) });
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return dr;
        }

         /// <summary>
        /// 根据过滤条件获取BOM单信息
        /// </summary>
        /// <param name="strFilter">过滤条件</param>
        /// <returns>IDataReader对象</returns>
        public IDataReader GetBOMInfo(string strFilter="")
        {
            IDataReader dr;
            try
            {
                // strFilter is placed after "where 1=1", so a non-empty filter must begin with a
                // connective such as AND; the default empty filter returns every BOM.
                string sql = string.Format(@"SELECT  A.Id
                                                       ,A.Name     
		                                               ,A.Memo
		                                               FROM BOM A
		                                               where 1=1 {0} ", strFilter);
                dr = this.Context.GetRecordReader(sql);
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return dr;
        }

        /// <summary>
        /// 根据sheetId获取子表信息
        /// </summary>
        /// <param name="sheetId">单据编号</param>
        /// <param name="branchId">门店id</param>
        /// <returns>IDataReader对象</returns>
        public IDataReader GetEntryinfoBySheetId(string sheetId, string branchId)
        {
            IDataReader dr = null;
            try
            {
                // Both joins are LEFT joins: an entry whose item is missing still appears with a
                // null ItemName and RetailPrice, and an item with no stock row for the branch gets
                // StockQty 0. Quantities and price are cast to REAL, ItemId is right-trimmed, and
                // ValuationFlag is returned twice, once raw and once as ItemValuationFlag
                // defaulted to '0'.
                string sql = @"SELECT  RTRIM(A.ItemId) as ItemId
		                                ,B.Name as ItemName
                                        ,A.Sequence
                                        ,CAST(B.RetailPrice AS REAL) AS RetailPrice
                                        ,CAST(A.BOMQty AS REAL) AS ProcessingQty
                                        ,A.Flag
                                        ,A.MasterFlag
                                        ,B.ValuationFlag
                                        ,ISNULL(c.StockQty,0) as StockQty,
                                        isnull(ValuationFlag,'0') as ItemValuationFlag
                                        FROM BOMEntry A
			                             LEFT JOIN Item B ON A.ItemId=B.Id  
                                             left join stock c on A.itemId = c.ItemId and c.BranchId = @BranchId  
			                        WHERE A.SheetId=@SheetId ";
                // Null ids are bound as empty strings; an empty BranchId finds stock only in rows
                // that carry an empty BranchId, so StockQty is otherwise 0 throughout.
                dr = Context.GetRecordReader(sql, new SqlParameter[] {
                    new SqlParameter("@SheetId", sheetId ?? string.Empty),
                    new SqlParameter("@BranchId", branchId ?? string.Empty) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }
    }
}
