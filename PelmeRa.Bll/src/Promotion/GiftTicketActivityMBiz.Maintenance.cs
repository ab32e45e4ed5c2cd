/*
 * Existence, naming, numbering, usage and stop operations for gift-ticket activities. Id and name
 * checks use the session directly; the rest go through GiftTicketActivityMDao.
 */
using PelmeRa.Dal.Promotion;
using PelmeRa.Model.Promotion;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Promotion
{
    public partial class GiftTicketActivityMBiz
    {
        /// <summary>是否存在该编码的活动</summary>
        public virtual bool IsExistId(string id)
        {
            // Looks up by primary key after turning id into a string.
            return Session.Find<GiftTicketActivityM>(BaseUtil.VarToStr(id)) != null;
        }

        /// <summary>是否已有同名活动</summary>
        public virtual bool IsExistName(string name)
        {
            // SearchKeyBy on Name; any non-null result means the name is taken, including by the
            // activity being edited.
            return Session.SearchKeyBy<GiftTicketActivityM>("Name", BaseUtil.VarToStr(name)) != null;
        }

        /// <summary>新活动单号(type 为活动类型)</summary>
        public virtual string GetGiftTicketActivityId(string type)
        {
            return Get<GiftTicketActivityMDao>().GetGiftTicketActivityId(type);
        }

        /// <summary>活动是否已被使用</summary>
        public virtual bool IsUsed(string id)
        {
            return Get<GiftTicketActivityMDao>().IsUsed(id);
        }

        /// <summary>停止活动</summary>
        public virtual bool StopActivity(string id)
        {
            // Returns the Dao's success result.
            return Get<GiftTicketActivityMDao>().StopActivity(id);
        }
    }
}
