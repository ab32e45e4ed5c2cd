/*
 * Maintains gift rules for paid VIP classes in PaidVipSendGift. It removes all rules of a class,
 * checks whether a class already has a given gift ticket class, and inserts one rule from a model.
 * InsertEntry does no duplicate check of its own; GetExistEntry answers whether a VipClsId and
 * GiftTicketClsId pair already exists.
 */
#region Using

using System.Data.SqlClient;

using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.Vip;

#endregion
namespace PelmeRa.Dal.Vip
{
	/// <summary>
	/// PaidVipSendGiftDao 的摘要说明。
	/// </summary>
	public class PaidVipSendGiftDao:BaseDao 
	{
        #region 扩展接口

        public void DeleteEntry(string Key)
        {
            // This deletes every gift rule of the VIP class given in Key, not one single entry.
            string sql = " delete from PaidVipSendGift"
                       + " where VipClsId = @Key ";
            SqlParameter[] parms = { new SqlParameter("@Key", Key ?? string.Empty) };
            Context.Execute(sql, parms);
        }

        /// <summary>
        /// 是否存在重复记录
        /// </summary>
        /// <returns></returns>
        public bool GetExistEntry(string VipClsId,string GiftTicketClsId)
        {
            string sql = "select count(1) from PaidVipSendGift ap where ap.VipClsId=@VipClsId and ap.GiftTicketClsId=@GiftTicketClsId ;";
            SqlParameter[] parms = { new SqlParameter("@VipClsId", VipClsId ?? string.Empty),
                                     new SqlParameter("@GiftTicketClsId", GiftTicketClsId ?? string.Empty) };

            // The count is compared as text: only the exact string "0" means no matching rule, and
            // any other count means one exists.
            return Context.GetScalar(sql, parms).ToString() == "0" ? false : true;
        }

        public void InsertEntry(PaidVipSendGift entry)                        
        {
            string sql = @" insert into PaidVipSendGift (VipClsId,SendType,GiftTicketClsId,GiftNumber,GiftValidPeriodFlag,GiftBeginDate,GiftEndDate,GiftBeginValidDays,GiftValidDays)  
                                            values (@VipClsId,@SendType,@GiftTicketClsId,@GiftNumber,@GiftValidPeriodFlag,@GiftBeginDate,@GiftEndDate,@GiftBeginValidDays,@GiftValidDays) ";
            // Each model value is cast to object so that ?? can fall back to an empty string. A
            // boxed non-nullable value is never null, so the fallback applies only to reference or
            // nullable fields that are null.
            SqlParameter[] parms = { new SqlParameter("@VipClsId", (object)entry.VipClsId ?? string.Empty)
                                   , new SqlParameter("@SendType", (object)entry.SendType ?? string.Empty)
                                   , new SqlParameter("@GiftTicketClsId", (object)entry.GiftTicketClsId ?? string.Empty)
                                   , new SqlParameter("@GiftNumber", (object)entry.GiftNumber ?? string.Empty)
                                   , new SqlParameter("@GiftValidPeriodFlag", (object)entry.GiftValidPeriodFlag ?? string.Empty)
                                   , new SqlParameter("@GiftBeginDate", (object)entry.GiftBeginDate ?? string.Empty)
                                   , new SqlParameter("@GiftEndDate", (object)entry.GiftEndDate ?? string.Empty)
                                   , new SqlParameter("@GiftBeginValidDays", (object)entry.GiftBeginValidDays ?? string.Empty)
                                   , new SqlParameter("@GiftValidDays", (object)entry.GiftValidDays ?? string.Empty)
                                   };
            Context.Execute(sql, parms);
        }

        #endregion
    }
}
