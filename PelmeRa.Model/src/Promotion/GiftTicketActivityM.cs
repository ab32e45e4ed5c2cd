/*
 * Maps the GiftTicketActivity table, the header of a gift-ticket issuing activity. It holds the
 * activity dates, the ticket class issued, how ticket validity is set, who receives tickets and
 * how many each, and the message template. GiftTicketClsName comes from the joined GiftTicketCls
 * row, and StatusName comes from a SQL CASE over the end date and ActivityStatus. Issued tickets
 * are modeled by GiftTicketActivityEntryM, whose SheetId is described as the activity code, the
 * same description this class gives Id.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Promotion
{
    /// <summary>
    /// StatusName's CASE first tests DATEADD(day,1,ActivityEndDate) &gt; GETDATE(), so an activity
    /// whose end date is stored at midnight still counts through that whole day. Only then does
    /// ActivityStatus decide: '0' gives 进行中 (in progress), '1' gives 已终止 (stopped), and any other
    /// value, including null, gives 未开始 (not started). Once past the end date the result is 已过期
    /// (expired) whatever the status.
    /// </summary>
    [Desc("礼券活动"), Table("GiftTicketActivity"),JoinTables(@" left join Branch b on b.Id = a.OperBranchId 
                   left join GiftTicketCls c on c.Id = a.GiftTicketClsId            
")]
    public class GiftTicketActivityM : Entity
    {
        #region 基础属性
        
        /// <summary>
        /// 活动编码
        /// </summary>
        [Desc("活动编码"),PK]
        public string Id { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        [Desc("活动名称")]
        public string Name { get; set; }
        /// <summary>
        /// 活动描述
        /// </summary>
        [Desc("活动描述")]
        public string Remark { get; set; }

        /// <summary>
        /// 活动类型
        /// </summary>
        [Desc("活动类型")]
        public string ActivityType { get; set; }

        /// <summary>
        /// 活动状态
        /// </summary>
        [Desc("活动状态")]
        public string ActivityStatus { get; set; }

        /// <summary>
        /// 活动状态
        /// </summary>
        [Desc("活动状态"),Derive("case when DATEADD(day,1,ActivityEndDate) >GETDATE() then (case a.ActivityStatus\r\n                  when '0' then '进行中'\r\n                  when '1' then '已终止'\r\n                  else '未开始' end) else '已过期' end")]
        public string StatusName { get; set; }

        /// <summary>
        /// 活动开始日期
        /// </summary>
        [Desc("活动开始日期")]
        public DateTime ActivityBeginDate { get; set; }
        /// <summary>
        /// 活动结束日期
        /// </summary>
        [Desc("活动结束日期")]
        public DateTime ActivityEndDate { get; set; }

        /// <summary>
        /// 礼券类别编码
        /// </summary>
        [Desc("礼券类别编码")]
        public string GiftTicketClsId { get; set; }

        /// <summary>
        /// 礼券类别名称
        /// </summary>
        [Desc("礼券类别名称"), Derive("c.Name")]
        public string GiftTicketClsName { get; set; }

        /// <summary>
        /// 礼券有效期标识
        /// </summary>
        [Desc("礼券有效期标识")]
        public string GiftValidPeriodFlag { get; set; }
        /// <summary>
        /// 礼券开始有效日期
        /// </summary>
        [Desc("礼券开始有效日期")]
        public DateTime GiftBeginDate { get; set; }
        /// <summary>
        /// 礼券结束有效日期
        /// </summary>
        [Desc("礼券结束有效日期")]
        public DateTime GiftEndDate { get; set; }
        /// <summary>
        /// 礼券有效期开始天数
        /// </summary>
        [Desc("礼券有效期开始天数")]
        public int GiftBeginValidDays { get; set; }
        /// <summary>
        /// 礼券有效期天数
        /// </summary>
        [Desc("礼券有效期天数")]
        public int GiftValidDays { get; set; }

        /// <summary>
        /// 发放方式
        /// </summary>
        [Desc("发放方式")]
        public string SendWay { get; set; }
        /// <summary>
        /// 发放群体
        /// </summary>
        [Desc("发放群体")]
        public string SendGroup { get; set; }

        /// <summary>
        /// 发放群体
        /// </summary>
        [Calc,Desc("发放群体")]
        public string SendGroupName { get; set; }

        /// <summary>
        /// 发放会员
        /// </summary>
        [Desc("发放会员")]
        public string SendVip { get; set; }

        /// <summary>
        /// 发放会员
        /// </summary>
        [Calc,Desc("发放会员")]
        public string SendVipName { get; set; }
        /// <summary>
        /// 发放对象
        /// </summary>
        [Desc("发放对象")]
        public string SendObject{ get; set; }
        /// <summary>
        /// 每人发放张数
        /// </summary>
        [Desc("每人发放张数")]
        public int EachSendCount{ get; set; }

        /// <summary>
        /// 设置的发放时间
        /// </summary>
        [Desc("设置的发放时间")]
        public string SendTime { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        [Desc("操作人")]
        public string OperId { get; set; }
        /// <summary>
        /// 操作日期
        /// </summary>
        [Desc("操作日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 操作机构
        /// </summary>
        [Desc("操作机构")]
        public string OperBranchId { get; set; }

        /// <summary>
        /// 消息模版
        /// </summary>
        [Desc("消息模版")]
        public string MessageTemplate { get; set; }
        /// <summary>
        /// Read-only and fixed to 终止 (stop); with no setter it reads the same on every activity,
        /// whatever ActivityStatus holds.
        /// </summary>
        [Calc]
        public string Stop
        {
            get { return "终止"; }
        }
        #endregion

        /// <summary>
        /// A plain settable list with no OneToMany attribute, unlike PromotionMargin.Details, so it
        /// stays null until a caller assigns it.
        /// </summary>
        [Calc]
        public List<GiftTicketActivityEntryM> Detail {  set;get; }
    }
}
