/*
 * Stores and reads the entry rows of a commission scheme model. AddEntry runs statements the
 * caller builds, DeleteEntry clears every entry of a model, and four reads return DataTables split
 * by CommissionWay: '0' for single items, '1' for brands and '2' for middle categories, plus one
 * read for amount thresholds. Each read joins the stored ItemStrId to the table that holds its
 * name, and converts the reader with DbUtil.ConvertTable.
 */
using System;
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Retail
{
    public class CommissionSchemeEntryDao : BaseDao
    {
        #region 添加记录
        /// <summary>
        /// Runs the caller's complete statement text with no parameters and returns Execute's
        /// result unchanged.
        /// </summary>
        public int AddEntry(string SQL)
        {
            int itemRet = 0;
            try
            {
                itemRet = Context.Execute(SQL, new SqlParameter[0]);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return itemRet;
        }
        #endregion
        #region  根据Id删除记录
        public bool DeleteEntry(String SchemeModelId)
        {
            bool Ret = false;
            try
            {
                string strSQL = @" DELETE CommissionSchemeEntry WHERE SchemeModelId=@SchemeModelId ";
                // Removes all entries of the model in one statement. True means at least one row
                // went, and false also covers a model that had no entries. A null id is sent as an
                // empty string, not NULL.
                Ret = Context.Execute(strSQL, new SqlParameter[] { new SqlParameter("@SchemeModelId", (object)SchemeModelId ?? string.Empty) }) > 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Ret;
        }
        #endregion
        #region 单个单品的方案
        public DataTable GetItemListDao(string ModelId)
        {
            DataTable DataTable = null;
            try
            {
                // The two case columns turn CommissionFlag into display strings: flag '0' gives
                // flagRate 'none' and flagAmt 'inline', flag '1' gives the reverse, and any other
                // value leaves both 'inline'. An entry whose item id has no Item row is still
                // returned, with ItemName null.
                string strSQL = @"SELECT 
                                                a.ItemStrId as ItemId
                                                ,b.Name as ItemName
                                                ,a.CommissionWay
                                                ,CommissionFlag
                                                ,a.CommissionAmt
                                                ,a.CommissionRate 
                                                ,case a.CommissionFlag WHEN '0' THEN 'none' ELSE 'inline' end  AS flagRate
                                                ,case a.CommissionFlag WHEN '1' THEN 'none' ELSE 'inline' end  AS flagAmt
                                                FROM CommissionSchemeEntry a LEFT JOIN dbo.Item b ON a.ItemStrId=b.Id where SchemeModelId=@ModelId and CommissionWay='0'";
                DataTable =DbUtil.ConvertTable( Context.GetRecordReader(strSQL, new SqlParameter[] { new SqlParameter("@ModelId", (object)ModelId ?? string.Empty) }));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return DataTable;
        }
        #endregion
        #region 指定品牌或中分类方案
        #region 按品牌
        public DataTable GetBrandListDao(string ModelId)
        {
            DataTable DataTable = null;
            try
            {
                // Brand entries (CommissionWay '1') return both DefaultRate and the entry's own
                // rate, renamed BrandRate. The LEFT JOIN keeps entries whose brand id is missing
                // from ItemBrand, with Brand_Name null.
                string strSQL = @"SELECT 
                                                a.ItemStrId as Brand_Id
                                                ,b.Name as Brand_Name
                                                ,a.DefaultRate
                                                ,a.CommissionRate as BrandRate
                                                FROM CommissionSchemeEntry a LEFT JOIN dbo.ItemBrand b ON a.ItemStrId=b.Id where SchemeModelId=@ModelId and CommissionWay='1'";
                DataTable = DbUtil.ConvertTable(Context.GetRecordReader(strSQL, new SqlParameter[] { new SqlParameter("@ModelId", (object)ModelId ?? string.Empty) })); 
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return DataTable;
        }
        #endregion 
        #region 中分类
        public DataTable GetItemClsListDao(string ModelId)
        {
            DataTable DataTable = null;
            try
            {
                // This is the same shape as the brand query, but for CommissionWay '2' against
                // ItemCls, with the entry rate renamed CategoryRate.
                string strSQL = @"SELECT 
                                                a.ItemStrId as Cls_Id
                                                ,b.Name as Cls_Name
                                                ,a.DefaultRate
                                                ,a.CommissionRate as CategoryRate
                                                FROM CommissionSchemeEntry a LEFT JOIN dbo.ItemCls b ON a.ItemStrId=b.Id where SchemeModelId=@ModelId and CommissionWay='2'";
                DataTable = DbUtil.ConvertTable(Context.GetRecordReader(strSQL, new SqlParameter[] { new SqlParameter("@ModelId", (object)ModelId ?? string.Empty) }));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return DataTable;
        }
        #endregion
        #endregion
        #region 指定按金额阶梯 统计销售额
        public DataTable GetAmtListDao(string ModelId)
        {
            DataTable DataTable = null;
            try
            {
                // Unlike the other three reads, this one has no CommissionWay filter. It returns
                // every entry row of the model, including item, brand and category rows, each with
                // its SaleCommissionWay, ShresholdAmt and rate.
                string strSQL = @"SELECT a.SaleCommissionWay, a.ShresholdAmt, a.CommissionRate as ShresholdRate FROM CommissionSchemeEntry a where SchemeModelId=@ModelId";
                DataTable = DbUtil.ConvertTable(Context.GetRecordReader(strSQL, new SqlParameter[] { new SqlParameter("@ModelId", (object)ModelId ?? string.Empty) }));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return DataTable;
        }
        #endregion
    }
}
