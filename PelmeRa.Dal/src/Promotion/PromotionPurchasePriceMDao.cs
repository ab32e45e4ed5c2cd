/*
 * Queries promotional purchase-price sheets. It finds the new purchase price from the most
 * recently approved effective sheet whose purchase window covers today for an item and barcode. It
 * counts entries of an approved, effective sheet whose purchase and sales windows both lie wholly
 * in the future or both in the past. It also counts all entries on a sheet.
 */
using System;
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Dal.Promotion
{
    public class PromotionPurchasePriceMDao : BaseDao
    {
        /// <summary>
        /// 根据货号来获取一个最新的促销进货价
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public IDataReader NewPurchasePrice(string ItemId,string Barcode)
        {
            try
            {
                string strSql = "";
                // Today is formatted as yyyy-mm-dd and compared as text with PurchaseBeginDate and
                // PurchaseEndDate, so those columns must hold the same format for BETWEEN to order
                // correctly. The WHERE on pe keeps only sheets with a matching entry, and top 1 by
                // ApproveDate desc picks the latest.
                strSql = " select top 1 pe.NewPurchasePrice,pp.Id from  PromotionPurchasePrice  pp " +
                 " left join PromotionPurchasePriceEntry pe on pp.Id=pe.SheetId" +
                 " where pe.ItemId=@ItemId and pe.Barcode=@Barcode" +
                 " and right(convert(char(10),getdate(),120),10) between pe.PurchaseBeginDate and pe.PurchaseEndDate" +
                 " and pp.Effectflag='1'" +
                 " order by pp.ApproveDate desc ";
                SqlParameter[] prams = {
                                        new SqlParameter("@ItemId", ItemId ?? ""),
                                        new SqlParameter("@Barcode", Barcode ?? "")
                                       };
                return Context.GetRecordReader(strSql, prams);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// 根据单号验证，这单是否失效
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public int PromotionPurchasePriceEntryCount(string SheetId)
        {
            try
            {
                string strSql = "";
                // An entry counts only when both windows are entirely ahead of today, or both have
                // entirely ended. An entry whose purchase window has ended while its sales window
                // still runs is not counted. A nonzero result means at least one such entry.
                strSql = " select COUNT(*) from  PromotionPurchasePrice  pp " +
                 " left join PromotionPurchasePriceEntry pe on pp.Id=pe.SheetId" +
                 " where pp.ApproveFlag='1'" +
                 " and pp.Effectflag='1'" +
                 " and pp.Id=@SheetId" +
                 " and ((pe.PurchaseBeginDate>CONVERT(CHAR(10), GETDATE(),121) and pe.SalesBeginDate>CONVERT(CHAR(10), GETDATE(),121)) or (pe.PurchaseEndDate<CONVERT(CHAR(10), GETDATE(),121) and pe.SalesEndDate< CONVERT(CHAR(10), GETDATE(),121)) )             \r\n                 ";
                SqlParameter[] prams = { new SqlParameter("@SheetId", SheetId ?? "") };
                return BaseUtil.VarToInt(Context.GetScalar(strSql, prams));
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 验证单号是否
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public int PromotionPurchasePriceEntryCounts(string SheetId)
        {
            try
            {
                string strSql = "";
                // Counts every entry on the sheet regardless of state; an unknown sheet gives 0.
                strSql = " select COUNT(*) from PromotionPurchasePriceEntry  pe\r\n                      where pe.SheetId=@SheetId          \r\n                 ";
                SqlParameter[] prams = { new SqlParameter("@SheetId", SheetId ?? "") };
                return BaseUtil.VarToInt(Context.GetScalar(strSql, prams));
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

        }
    }
}
