/*
 * Stores and reads gift tickets issued by promotions in the base database. NowMaxGiftId finds the
 * highest ticket number under a prefix. SearchActivityInfo reads the ticket rules of a promotion
 * or recharge scheme. Insert writes the issued tickets in one transaction with transflag '0'.
 * SearchUploadInfo then lists the rows still marked '0', and markUpload sets a ticket to '1',
 * which takes it out of that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;
using JalnoVo;

namespace MiraRen
{
    /// <summary>
    /// 礼券活动门店明细DAO
    /// </summary>
    public class GiftTicketActivityEntryDAO : SQLiteHelper
    {
        #region 初始化
        /// <summary>
        /// Calls CreateConnectionString_Base before any _Base helper is used by this instance.
        /// </summary>
        public GiftTicketActivityEntryDAO()
        {
            CreateConnectionString_Base();
        }
        #endregion

        /// <summary>
        ///  获取当前最大礼券号
        ///  前缀: 0+sysId+date+posId
        /// </summary>
        /// <param name="sysId">系统编号</param>
        /// <param name="posId">POS机号(1位:礼券号16位,2位:礼券号17位)</param>
        /// <param name="nowDate">日期</param>
        /// <returns>String</returns>
        public String NowMaxGiftId(String sysId, String posId,String nowDate)
        { 
            // max over text compares character by character, which orders digit strings
            // numerically only when they have equal length. The length conditions below give that
            // for one- and two-character POS numbers.
            String MaxGiftId = @"SELECT max(GiftTicketId) 
                                              FROM GiftTicketActivityEntry 
                                             WHERE giftticketid like @GiftIdPrefix ";
            // A one-character posId limits matches to 16-character ids, and a two-character one
            // limits them to 17. Any other length adds no length condition.
            if (posId.Length == 1)
            {
                MaxGiftId += " and length(trim(GiftTicketId))==16  ";
            }
            if (posId.Length == 2)
            {
                MaxGiftId += " and length(trim(GiftTicketId))==17 ";
            }
            // The pattern is "0", sysId, nowDate and posId joined, then %. For example, sysId
            // "12", nowDate "0611" and posId "3" give "01206113%". Any _ or % inside the inputs
            // also acts as a LIKE wildcard.
            SQLiteParameter[] paramArray = new SQLiteParameter[] { new SQLiteParameter("@GiftIdPrefix", "0" + sysId + nowDate + posId + "%") };
            return BaseUtil.VarToStr(SQLiteHelper.ExecuteScalar_Base(MaxGiftId, paramArray));
        }

        /// <summary>
        /// 获取活动信息
        /// </summary>
        public DataTable SearchActivityInfo(string promotionId)
        {
            string strSql = string.Empty;
            // promotionId must have at least two characters, since Substring(0, 2) throws
            // otherwise. Ids starting with PT are read from the recharge scheme table, all others
            // from promotion gift rows.
            if (promotionId.Substring(0, 2) == "PT")
            {
                // Only scheme rows with EffectFlag '1' are read, and the group by folds scheme
                // rows with identical gift settings into one. The inner join drops schemes whose
                // ticket class is absent from giftticketcls.
                strSql = @"   SELECT b.GiftValidPeriodFlag,
                                       b.GiftBeginDate,
                                       b.GiftEndDate,
                                       b.GiftValidDays,
                                       b.GiftBeginValidDays,
                                       b.giftticketclsid,
                                       b.GiftNumber,               
                                       a.memo,
                                       a.Name
                                  FROM giftticketcls A  
                            INNER JOIN RechargeSchemeManage B ON A.Id = B.giftticketclsid
                                 where b.schemeid = @PromotionId and b.EffectFlag='1'
                                 group by   b.schemeid,b.GiftValidPeriodFlag, b.GiftBeginDate,
                                       b.GiftEndDate,
                                       b.GiftValidDays,
                                       b.GiftBeginValidDays,
                                       b.giftticketclsid,
                                       b.GiftNumber,
                                       a.memo,
                                       a.Name ";
            }
            else
            {
                // Unlike the PT query, this one also returns MaxGiftNumber. Its left join keeps
                // gift rows whose ticket class is missing, leaving Memo and Name NULL.
                strSql = @"  SELECT a.GiftValidPeriodFlag,
                                               a.GiftBeginDate,
                                               a.GiftEndDate,
                                               a.GiftValidDays,
                                               a.GiftTicketClsId,
                                               a.GiftBeginValidDays ,
                                               a.GiftNumber,
                                               a.MaxGiftNumber ,
                                               b.Memo,
                                               b.Name
                                          FROM  PromotionGifts a
                                               left join  GiftTicketCls b on a.GiftTicketClsId = b.Id
                                         where a.SheetId = @PromotionId";
            }
            SQLiteParameter[] paramArray = new SQLiteParameter[] { new SQLiteParameter("@PromotionId", promotionId) };
            return SQLiteHelper.ExecuteDataTable_Base(strSql, paramArray);
        }

        /// <summary>
        /// 赠送礼券提交
        /// </summary>
        /// <param name="PGiftList">赠送单List</param>
        public bool Insert(List<PromotionGift> PGiftList)
        {
            bool result = true;
            // All rows of all gift lists share this one transaction, so either every ticket is
            // stored or none is.
            SQLiteTransaction trans = GetTransaction_Base();
            try
            { 
                foreach (PromotionGift p in PGiftList)
                {
                    // One row is written per ticket id, and the other values repeat from the
                    // PromotionGift. A gift with three ids therefore writes three rows that differ
                    // only in GiftTicketId.
                    for (int i = 0; i < p.GiftIdList.Count(); i++)
                    {
                        // transflag is fixed at '0' so each new row is returned by
                        // SearchUploadInfo until markUpload sets it to '1'. The {0} suffix only
                        // renames parameters, since each statement is executed separately.
                        string strSql = string.Format(@"Insert into GiftTicketActivityEntry(SheetId,
                                                                          GiftTicketId,
                                                                          GiftTicketClsId,
                                                                          SendDate,
                                                                          GiftBeginDate,
                                                                          GiftEndDate,
                                                                          VipId,
                                                                          transflag,
                                                                          VipRechargeId 
                                                                          ) 
                                                                   values(@SheetId{0},
                                                                          @GiftTicketId{0},
                                                                          @GiftTicketClsId{0},
                                                                          @SendDate{0},
                                                                          @GiftBeginDate{0},
                                                                          @GiftEndDate{0},
                                                                          @VipId{0},
                                                                         '0',
                                                                          @VipRechargeId{0})", i);

                        List<SQLiteParameter> paramList = new List<SQLiteParameter>();
                        paramList.Add(new SQLiteParameter(string.Format("@SheetId{0}", i), p.SheetId));
                        paramList.Add(new SQLiteParameter(string.Format("@GiftTicketId{0}", i), p.GiftIdList[i]));
                        paramList.Add(new SQLiteParameter(string.Format("@GiftTicketClsId{0}", i), p.GiftTicketClsId));
                        paramList.Add(new SQLiteParameter(string.Format("@SendDate{0}", i), p.SendDate));
                        paramList.Add(new SQLiteParameter(string.Format("@GiftBeginDate{0}", i), p.GiftBeginDate));
                        paramList.Add(new SQLiteParameter(string.Format("@GiftEndDate{0}", i), p.GiftEndDate));
                        paramList.Add(new SQLiteParameter(string.Format("@VipId{0}", i), p.VipId));
                        paramList.Add(new SQLiteParameter(string.Format("@VipRechargeId{0}", i), p.VipRechargeId));

                        SQLiteHelper.ExecuteNonQuery_Base(strSql, trans, paramList.ToArray());
                    }
                }
                CommitTransaction_Base();
            }
            catch (Exception)
            {
                // Any failure rolls back the whole batch and is reported as false rather than as
                // an exception.
                RollbackTransaction_Base();
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 查询需要上传的数据
        /// </summary>
        public DataTable SearchUploadInfo()
        {
            DataTable dt = new DataTable();
            string strSql = @"select GiftTicketId,
                                     GiftTicketClsId,
                                     sheetid,
                                     senddate,
                                     giftbegindate,
                                     giftenddate,
                                     VipId,
                                     VipRechargeId
                                from GiftTicketActivityEntry 
                               where TransFlag = '0'  ";
            // null is passed for the parameters because the query has no placeholders.
            dt = ExecuteDataTable_Base(strSql, null);
            return dt;
        }

        /// <summary>
        /// 标记礼券活动上传成功
        /// </summary>
        /// <returns></returns>
        public bool markUpload(string GiftTicketId)
        {
            // Every row with this GiftTicketId is marked. The result is true when at least one row
            // changed and false for an id that is not stored.
            string strSql = @"update GiftTicketActivityEntry
                                               set TransFlag='1'
                                             where GiftTicketId=@GiftTicketId ";
            SQLiteParameter[] paramArray = new SQLiteParameter[] { new SQLiteParameter("@GiftTicketId", GiftTicketId) };
            return SQLiteHelper.ExecuteNonQuery_Base(strSql, paramArray) > 0;
        }
    }
}
