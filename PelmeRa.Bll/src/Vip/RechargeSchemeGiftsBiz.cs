/*
 * Maintains a recharge scheme's gift-coupon rows. Insert2 replaces a scheme's gifts in one
 * transaction: it deletes the rows for the first item's SchemeId, then inserts each item through
 * Insert. InsertEntry, DeleteEntry and GetExistEntry go straight to the gifts DAO.
 */
using PelmeRa.Bll;
using PelmeRa.Model.Vip;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Dal.Vip;
using System.Collections.Generic;

namespace PelmeRa.Bll.Vip
{
	public class RechargeSchemeGiftsBiz : EntityBiz<RechargeSchemeGiftsBiz, RechargeSchemeGift>
	{
        #region 添加充值方案时添加优惠券
        /// <summary>
        /// 添加充值方案时添加优惠券
        /// </summary>
        /// <param name="obj"></param> 
        [LanteTec.Bll.TransactionAttribute]
        public virtual void  Insert2(List<RechargeSchemeGift> obj)
        {
                // An empty list changes nothing, so it cannot clear a scheme's gifts. Only
                // obj[0].SchemeId is cleared, so items carrying another SchemeId are added without
                // removing that scheme's existing rows.
                if (obj.Count > 0)
                {
                    this.DeleteEntry(obj[0].SchemeId);
                    foreach (RechargeSchemeGift giftEntry in obj)
                    {
                        this.Insert(giftEntry);
                    }
                }
        }
        #endregion
        public override void Insert(RechargeSchemeGift obj)
        {
            base.Insert(obj);
        }

        #region 充值方案添加时包括优惠券
        /// <summary>
        /// 充值方案添加时包括优惠券
        /// </summary>
        /// <param name="Model"></param>
        public virtual void InsertEntry(RechargeSchemeGift Model)
        {
            // The dates and day counts reach the DAO as their ToString text rather than as typed
            // values.
            this.Get<RechargeSchemeGiftsDao>().InsertGiftEntry(Model.SchemeId, Model.GiftTicketClsId, Model.GiftValidPeriodFlag,
                Model.GiftBeginDate.ToString(), Model.GiftEndDate.ToString(), Model.GiftBeginValidDays.ToString(), Model.GiftValidDays.ToString());
            
        }
        #endregion
        #region 删除充值方案分录
        public virtual void DeleteEntry(string SchemeId)
        {
            this.Get<RechargeSchemeGiftsDao>().DeleteEntry(SchemeId);
        }
        #endregion
        #region 查询分录表中是否有是存在相同优惠券
        public virtual bool GetExistEntry(string SchemeId,string GiftTicketClsId)
        {
            return this.Get<RechargeSchemeGiftsDao>().GetExistEntry(SchemeId, GiftTicketClsId);
        }
        #endregion
	}
}
