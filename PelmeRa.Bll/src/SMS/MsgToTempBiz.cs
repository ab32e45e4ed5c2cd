/*
 * Sends SMS text by filling a stored procedure object and executing it through the session. One
 * method targets a single recipient with a mobile number; the other targets a whole member group
 * with a template category.
 */
using PelmeRa.Model.SMS;

namespace PelmeRa.Bll.SMS
{
    /// <summary>
    /// 待发短信 业务逻辑
    /// </summary>
    public partial class MsgToTempBiz : EntityBiz<MsgToTempBiz, MsgToTemp>
    {
        /// <summary>
        /// 给一个接收人(员工/会员/客户...)发一条短信：交给群发过程放入待发表
        /// </summary>
        public virtual void isSendMessageGroup(string content, string msgToId, string msgToTypeId, string mobile, string operId)
        {
            // Recipient type, recipient Id and mobile are passed as given; nothing is checked here
            // before the procedure runs.
            SendMessageGroup proc = new SendMessageGroup();
            proc.UserType = msgToTypeId;
            proc.UserId = msgToId;
            proc.Describe = content;
            proc.OperId = operId;
            proc.UserMobile = mobile;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 给会员群体发短信(smsTemplateId 为短信模板类别)
        /// </summary>
        public virtual void SendMessageToVipGroup(string vipGroupId, string smsTemplateId, string content, string operId)
        {
            SendMessageVipGroup proc = new SendMessageVipGroup();
            proc.VipGroupId = vipGroupId;
            proc.SmsTemplateId = smsTemplateId;
            proc.Describe = content;
            proc.OperId = operId;
            Session.ExecProc(proc);
        }
    }
}
