/*
 * Delegates member-card operations to VipDao: lookups by id, open id or search text, loss
 * reporting, password and status changes, referrer lookup and inserts. Each call builds a new
 * VipDao. GetValidDays is computed here and turns an expiry date into a count of remaining days
 * and a display string.
 */
using System;
using System.Collections.Generic;
using JalnoVo;
using MiraRen;

namespace DorraVik
{
    public class VipBLL
    {
        public Vip Load(string VipId)
        {
            VipDao vipDao = new VipDao();
            return vipDao.Load(VipId);
        }

        /// <summary>
        /// 根据openid获取本地会员卡和储值卡
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public List<Vip> GetLocalCardInfoByOpenId(string openId)
        {
            VipDao vipDao = new VipDao();
            return vipDao.GetLocalCardInfoByOpenId(openId);
        }

        /// <summary>
        /// 根据Phone、微信/QQ/支付宝/芝麻信用的OpenId获取会员（全模糊匹配）
        /// </summary>
        /// <returns></returns>
        public List<Vip> GetVipByIdOrMobile(string strWhere, bool Vip_UseOld_SNCard, bool isIdentity = false, bool isJustByid = false, bool isNotByName = false)
        {
            // The flags are forwarded unchanged, and how they narrow the search is up to VipDao.
            VipDao vipDao = new VipDao();
            return vipDao.GetVipByIdOrMobile(strWhere, Vip_UseOld_SNCard, isIdentity, isJustByid, isNotByName);
        }
        /// <summary>
        /// 会员挂失
        /// </summary>
        /// <param name="vipId">会员或储值卡号</param>
        /// <returns></returns>
        public bool MakeLost(string vipId)
        {
            VipDao vipDao = new VipDao();
            return vipDao.MakeLost(vipId);
        }
        /// <summary>
        /// 会员解挂
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public bool Delost(string vipId)
        {
            VipDao vipDao = new VipDao();
            return vipDao.Delost(vipId);
        }
        /// <summary>
        /// 修改会员密码
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="newPW"></param>
        /// <returns></returns>
        public bool ChangeVipPwd(string vipId,string newPW)
        {
            VipDao vipDao = new VipDao();
            return vipDao.ChangeVipPwd(vipId, newPW);
        }

        /// <summary>
        /// maxReferSeries is the deepest referral level wanted. VipReferComSettingBLL passes the
        /// largest ReferSeries from its settings here.
        /// </summary>
        public List<Vip> GetAllIntroducers(double maxReferSeries,string introducerId)
        {
            VipDao vipDao = new VipDao();
            return vipDao.GetAllIntroducers(maxReferSeries, introducerId);
        }

        public bool InsertVip(Vip vip)
        {
            return new VipDao().InsertVip(vip);
        }

        public void UpdateStatus(string vipId,string status)
        {
            VipDao vipDao=new VipDao();
            vipDao.UpdateStatus(vipId,status);
        }

        public void UpdateVipCls(string VipId, string VipClsId)
        {
            try
            {
                VipDao vipDao = new VipDao();
                vipDao.UpdateVipCls(VipId, VipClsId);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 获取有效期
        /// </summary>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public string GetValidDays(string endDate, ref int validDaysNum)
        {
            // Both 1900-01-01 and an empty date mean the card never expires. validDaysNum is set
            // to int.MaxValue so that numeric comparisons treat the card as never expiring, and
            // the text 永久有效 is returned.
            if ("1900-01-01" == endDate || string.IsNullOrEmpty(endDate))
            {
                validDaysNum = int.MaxValue;
                return "永久有效";
            }
            // Convert.ToDateTime follows the current culture and throws on text it cannot parse.
            // Today is taken at midnight, and TimeSpan.Days drops any time part left over from
            // endDate.
            DateTime date1 = System.Convert.ToDateTime(endDate);
            DateTime date2 = DateTime.Now.Date;

            TimeSpan ts = date1.Subtract(date2);

            // The +1 counts the end date itself as a valid day. Example: an end date of today
            // gives a difference of 0, which becomes 1 and returns the text 1. An end date of
            // yesterday gives -1 + 1 = 0, which returns 已过期.
            validDaysNum = ts.Days + 1;
            if (validDaysNum < 1)
                return "已过期";
            else
                return validDaysNum.ToString();

        }
    }
}
