/*
 * Reads and removes the data of processing sheets: the header with operator, approver, branch and
 * BOM names, and the item lines with prices, quantities and branch stock. Lookups bind the sheet
 * id as @SheetId, sending null as an empty string, and return the data reader to the caller, who
 * reads and disposes it. AddEntry runs whatever SQL text it receives and returns Context.Execute's
 * result. Each method catches an exception only to throw it on to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;
using LanteTec.Dal;
namespace PelmeRa.Dal
{
    public class ProcessingDao : BaseDao
    {
        public bool DeleteEntry(string sheetID)
        {
            // Stays false unless Execute reports at least one deleted entry row, so a sheet with
            // no entries returns false.
            bool retBool = false;
            try
            {
                string strSQL = " DELETE ProcessingEntry WHERE SheetId=@SheetId ";
               

                retBool= (Context.Execute(strSQL, new SqlParameter[] { new SqlParameter("@SheetId", sheetID ?? "") }) > 0);
              
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return retBool;
        }

        /// <summary>
        /// The SQL text is executed exactly as given, with no parameters.
        /// </summary>
        public int AddEntry(string SQL)
        {
            int retValue = 0;
            try
            {
                retValue = Context.Execute(SQL);
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return retValue;
        }



        public IDataReader GetProcessingInfoById(string sheetId)
        {
            IDataReader rd;

            try
            {
                // CONVERT style 120 renders dates as yyyy-mm-dd hh:mi:ss, which is 19 characters
                // and fits varchar(20). The left joins keep the header even when the operator,
                // approver, branch or BOM row is missing; the matching names are then null.
                string strSql = @"SELECT  A.Id
                                                       ,A.Type    
		                                               ,A.OperId,B.Name as OperName
                                                       ,A.ApproveOper,C.Name as ApproveOperName
		                                               ,A.BranchId
		                                               ,CONVERT(varchar(20),OperDate,120) as OperDate    
		                                               ,A.Memo
                                                       ,CONVERT(varchar(20),ApproveDate,120) as ApproveDate   
                                                       ,ApproveFlag
                                                       ,A.BOMId
                                                       ,A.ReverseFlag
                                                       ,d.Name as BranchName
                                                       ,e.Name as BOMName
		                                               FROM Processing A
		                                               LEFT JOIN Operator B ON A.OperId=B.Id 
                                                       LEFT JOIN Operator C ON A.ApproveOper=C.Id 
                                                       left join branch d on a.BranchId = d.Id
                                                       left join BOM e on a.BOMId = e.Id
		                                               WHERE A.Id=@SheetId   ORDER BY  OperDate DESC  ";
                rd = Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@SheetId", sheetId ?? "") });
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return rd;
        }


        public IDataReader GetEntryinfoBySheetId(string sheetId)
        {
            IDataReader rd = null;
            try
            {
                // Stock comes from the sheet's own branch through the join on Processing, and an
                // item without a stock row shows 0. ProcessingQty is returned under the name
                // ThresholdQty, and prices and quantities are cast to REAL.
                string strSql = @" SELECT  RTRIM(A.ItemId) as ItemId
		                                ,B.Name
                                        ,A.Sequence
                                        ,CAST(B.RetailPrice AS REAL) AS RetailPrice
                                        ,CAST(A.ProcessingQty AS REAL) AS ThresholdQty
                                        ,A.Flag
                                        ,B.ValuationFlag
                                        ,ISNULL(e.StockQty,0) as StockQty
                                        FROM ProcessingEntry A
                                             Left join  Processing c on A.sheetId = c.Id
				                             LEFT JOIN Item B ON A.ItemId=B.Id  
                                             left join  itembranch d on a.itemId = d.ItemId and d.branchId = c.BranchId
                                             left join dbo.Stock e ON a.ItemId=e.ItemId AND c.BranchId=e.BranchId
				                        WHERE A.SheetId=@SheetId  ";

                rd = Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@SheetId", sheetId ?? "") });
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return rd;

        }

    }
}
