/*
 * Reads and clears VipIntroduceGift, one table whose rows are split by Type. GetIntroduceCash
 * reads Type '0', GetIntroduceGift reads Type '1' and GetIntroduceIntegral reads Type '2'. All
 * three return SendAmt as ConsAmt and PresentIntegral as IntegralScore, both cast to FLOAT, plus
 * bracketed display names for card class and branch. DeleteVipIntroduceGift clears rows of all
 * three types together.
 */
using System;
using System.Data;
using LanteTec.Dal;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Vip
{
    public class VipIntroduceGiftDao : BaseDao
    {

        /// <summary>
        /// 推荐现金数据
        /// </summary>
        /// <returns></returns>
        public IDataReader GetIntroduceCash()
        {
            IDataReader reader = null;

            // FLOAT is binary floating point, so a stored amount such as 0.1 may read back with a
            // tiny rounding difference. The left joins keep rows whose class or branch is missing;
            // their bracketed name is then null under SQL Server's default null concatenation.
            string sql = @"SELECT a.FlowId, 
                                    CAST(a.SendAmt AS FLOAT) as ConsAmt,
                                    CAST(a.PresentIntegral AS FLOAT) as IntegralScore,
                                    '['+REPLACE(b.Id,' ','')+'] '+b.Name AS 'VipClsName',
                                    '['+REPLACE(c.Id,' ','')+'] '+c.Name AS 'BranchName',
                                    a.VipClsId,
                                    a.BranchId
                            FROM dbo.VipIntroduceGift AS a 
                                 LEFT JOIN dbo.VipCls AS b ON a.VipClsId=b.Id
                                 LEFT JOIN dbo.Branch AS c ON a.BranchId=c.Id
                            WHERE a.Type='0'
                            ";
            // Exceptions from the query are rethrown to the caller, not swallowed.
            try
            {
                reader = Context.GetRecordReader(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return reader;
        }

        /// <summary>
        /// 推荐礼券数据
        /// </summary>
        /// <returns></returns>
        public IDataReader GetIntroduceGift()
        {
            IDataReader reader = null;

            // Also returns GiftNumber and the gift ticket class, exposed as ItemClsId and
            // ItemClsName even though it comes from GiftTicketCls. ItemClsId is null when no class
            // row matches.
            string sql = @"SELECT    a.FlowId, 
                                        CAST(a.SendAmt AS FLOAT) as ConsAmt,
                                        CAST(a.PresentIntegral  AS FLOAT) as IntegralScore,
                                        a.GiftNumber,
                                        '['+REPLACE(b.Id,' ','')+'] '+b.Name AS 'VipClsName',
                                        '['+REPLACE(c.Id,' ','')+'] '+c.Name AS 'BranchName',
                                        a.VipClsId,
                                        a.BranchId,
                                        e.Id AS ItemClsId,
                                        '['+REPLACE(e.Id,' ','')+'] '+e.Name AS ItemClsName
                                FROM dbo.VipIntroduceGift AS a 
                                    LEFT JOIN dbo.VipCls AS b ON a.VipClsId=b.Id
                                    LEFT JOIN dbo.Branch AS c ON a.BranchId=c.Id
                                    LEFT JOIN dbo.GiftTicketCls
                                        AS e ON e.Id=a.GiftTicketClsId 
                               WHERE a.Type='1'
                            ";
            try
            {
                reader = Context.GetRecordReader(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return reader;
        }

        /// <summary>
        /// 推荐积分数据
        /// </summary>
        /// <returns></returns>
        public IDataReader GetIntroduceIntegral()
        {
            IDataReader reader = null;

            // Same columns as the cash query, with only Type '2' rows selected.
            string sql = @"SELECT a.FlowId, 
                                    CAST(a.SendAmt AS FLOAT) as ConsAmt,
                                    CAST(a.PresentIntegral AS FLOAT) as IntegralScore,
                                    '['+REPLACE(b.Id,' ','')+'] '+b.Name AS 'VipClsName',
                                    '['+REPLACE(c.Id,' ','')+'] '+c.Name AS 'BranchName',
                                    a.VipClsId,
                                    a.BranchId
                            FROM dbo.VipIntroduceGift AS a 
                                 LEFT JOIN dbo.VipCls AS b ON a.VipClsId=b.Id
                                 LEFT JOIN dbo.Branch AS c ON a.BranchId=c.Id
                            WHERE a.Type='2'
                            ";
            try
            {
                reader = Context.GetRecordReader(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return reader;
        }

        /// <summary>
        /// 删除推荐表数据
        /// </summary>
        public void DeleteVipIntroduceGift()
        {
            // There is no Type filter, so rows of every type are deleted.
            string sql = "DELETE FROM dbo.VipIntroduceGift";
            try
            {
                Context.Execute(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
