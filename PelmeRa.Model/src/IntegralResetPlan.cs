/*
 * Maps a points-reset plan: which members it covers, how and when reminders are sent, the date
 * before which points are cleared and when, plus who made, approved and cancelled it. The joins
 * alias the plan as a and bring in the Operator table three times (f for the maker, g for the
 * canceller, h for the approver), so each Derive name column reads from its own alias. Status
 * comes in two forms: TsStatusId is worked out in SQL, while EffectFlagName and TsStatus are
 * computed in memory from the loaded ApproveFlag, EffectFlag, CancelOper and ResetDate. The Calc
 * properties have empty setters, so any value assigned to them is dropped and the getter result is
 * always returned.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 积分清零
    /// </summary>
    [Desc("积分清零")]
    [Table("IntegralResetPlan")]
    [JoinTables(@" left join Operator f on f.Id = a.OperId
                   left join Operator g on g.Id = a.CancelOper
                   left join Operator h on h.Id = a.ApproveOper ")]
    [OrderBy(@" a.OperDate desc ")]
    public class IntegralResetPlan : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号"), PK()]
        public string Id { set; get; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { set; get; }

        /// <summary>
        /// 会员范围
        /// </summary>
        [Desc("会员范围")]
        public string PromotionFlag { set; get; }

        /// <summary>
        /// 会员类别
        /// </summary>
        [Desc("会员类别")]
        public string VipClsId { set; get; }

        /// <summary>
        /// 会员类别名称
        /// </summary>
        [Desc("会员类别名称"), Calc()]
        public string VipClsName { set; get; }

        /// <summary>
        /// 会员群体
        /// </summary>
        [Desc("会员群体")]
        public string VipGroup { set; get; }

        /// <summary>
        /// 会员群体名称
        /// </summary>
        [Desc("会员群体名称"), Calc()]
        public string VipGroupName { set; get; }

        /// <summary>
        /// 充值金额
        /// </summary>
        [Desc("充值金额")]
        public double RechargeAmt { set; get; }

        /// <summary>
        /// 通知方式
        /// </summary>
        [Desc("通知方式")]
        public string MessageWay { set; get; }

        /// <summary>
        /// 通知方式名称
        /// </summary>
        [Desc("通知方式"), Derive(@"(case isnull(a.MessageWay,'0') 
                  when '0' then '短信'
                  when '1' then '微信'
                  when '2' then '人工通知'
                  when '3' then '短信、微信'
                  when '4' then '短信、人工通知'
                  when '5' then '微信、人工通知'
                  when '6' then '短信、微信、人工通知' end)")]
        public string MessageWayName { set; get; }

        /// <summary>
        /// 开始日期
        /// </summary>
        [Desc("开始发送日期")]
        public DateTime BeginDate { set; get; }

        /// <summary>
        /// 发送频率标志
        /// </summary>
        [Desc("发送频率")]
        public string SendRateFlag { set; get; }

        /// <summary>
        /// 发送时间
        /// </summary>
        [Desc("发送时间")]
        public string SendTime { set; get; }

        /// <summary>
        /// 天数
        /// </summary>
        [Desc("每隔几天发送一次")]
        public int Days { set; get; }

        /// <summary>
        /// 积分清零日期
        /// </summary>
        [Desc("日期前的积分清零")]
        public DateTime IntegralDate { get; set; }

        /// <summary>
        /// 清零日期
        /// </summary>
        [Desc("清零日期")]
        public DateTime ResetDate { get; set; }

        /// <summary>
        /// 清零提醒内容
        /// </summary>
        [Desc("清零提醒内容")]
        public string MsgContent { get; set; }

        /// <summary>
        /// 制单人编码
        /// </summary>
        [Desc("制单人编码")]
        public string OperId { set; get; }

        /// <summary>
        /// 制单人姓名
        /// </summary>
        [Desc("制单人"), Derive("f.Name")]
        public string OperName { set; get; }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { set; get; }

        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string BranchId { set; get; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人编码")]
        public string ApproveOper { set; get; }

        /// <summary>
        /// 审核人姓名
        /// </summary>
        [Desc("审核人"), Derive("h.Name")]
        public string ApproveOperName { set; get; }

        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { set; get; }

        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态"), CharBool()]
        public bool ApproveFlag { set; get; }

        /// <summary>
        /// 生效状态
        /// </summary>
        [Desc("生效状态"), CharBool()]
        public bool EffectFlag { set; get; }

        /// <summary>
        /// Status text gated by both flags: an unapproved plan reads 未生效, a recorded cancelling
        /// operator gives 已终止, and only an effective plan goes on to the date check. Unlike
        /// TsStatus, an approved plan whose EffectFlag is false stays 未生效.
        /// </summary>
        [Desc("生效状态"),Calc()]
        public string EffectFlagName { get
            {
                // This default covers unapproved plans and approved plans not yet in effect.
                var flag = "未生效";
                // ResetDate is compared with DateTime.Now on every read, so one loaded record
                // turns from 已生效 to 已执行 once that moment passes, without any save.
                if (ApproveFlag)
                {
                    // Termination outranks the date test; a cancelled plan whose ResetDate has
                    // already passed still reads 已终止, not 已执行.
                    if (!string.IsNullOrEmpty(CancelOper) && CancelDate != null)
                        flag = "已终止";
                    else if (EffectFlag)
                        flag = ResetDate < DateTime.Now ? "已执行" : "已生效";
                }
                return flag;
            } set { }
        }

        /// <summary>
        /// 生效状态标志
        /// </summary>
        [Desc("生效状态")
        ,Derive(@"(case a.ApproveFlag when '0' then '0' when '1' then 
                                 (case when isnull(a.CancelOper,'')!='' and a.CancelDate is not null then '2' 
                                else (case when a.ResetDate < getdate() then '3' else '1' end) end) end)")]
        public string TsStatusId { get; set; }

        /// <summary>
        /// 生效状态名称
        /// </summary>
        [Desc("生效状态"), Calc()]
        public string TsStatus
        {
            // In-memory counterpart of the TsStatusId codes ('0' 未生效, '2' 已终止, '3' 已执行, '1' 已生效),
            // following the same order of checks as that SQL expression.
            get
            {
                // Default for unapproved plans; EffectFlag plays no part here, so any approved
                // plan is at least 已生效.
                var status = "未生效";
                // DateTime.Now is the application's local time while TsStatusId uses the
                // database's getdate(), so the two can disagree near the reset moment if the
                // clocks differ.
                if (ApproveFlag)
                {
                    // Cancellation wins over dates; otherwise a ResetDate of yesterday gives 已执行
                    // and a ResetDate next week gives 已生效.
                    if (!string.IsNullOrEmpty(CancelOper) && CancelDate != null)
                        status = "已终止";
                    else if (ResetDate < DateTime.Now)
                        status = "已执行";
                    else
                        status = "已生效";
                }
                return status;
            } set { }
        }
        /// <summary>
        /// 多级审核状态
        /// </summary>
        [Desc("多级审核状态"), Derive("(case isnull(a.ApproveFlag,'0') \r\n                  when '0' then '未审核'\r\n                  when '1' then '已审核' end)")]
        public string StageName { get; set; }
        /// <summary>
        /// Stored stage value read as-is; StageName above is built from ApproveFlag only, so it
        /// does not reflect this column.
        /// </summary>
        [Desc("多级审核状态")]
        public string StageId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { set; get; }

        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人")]
        public string CancelOper { set; get; }

        /// <summary>
        /// 终止人姓名
        /// </summary>
        [Desc("终止人"), Derive("g.Name")]
        public string CancelOperName { set; get; }

        /// <summary>
        /// 终止日期
        /// </summary>
        [Desc("终止日期")]
        public DateTime CancelDate { set; get; }

        /// <summary>
        /// 终止原因
        /// </summary>
        [Desc("终止原因")]
        public string CancelReason { set; get; }
    }
}
