/*
 * Maps sent SMS rows from the Msg_To table, one per message id, with phone, content, send time and
 * operator code; the Join on Operator under alias oper supplies the operator's name.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.SMS
{
    /// <summary>
    /// 短信发送信息Model
    /// </summary>
    [Table("Msg_To")]
    [Desc("短信发送表")]
    [Join("Operator", "oper", "oper.Id=a.Msg_User_no")]
    public class MsgTo : Entity
    {
        [PK]
        [Desc("信息编码")]
        public String Msg_ID { get; set; }

        [Desc("手机号码")]
        public String Msg_To { get; set; }

        [Desc("内容")]
        public String Msg_Title { get; set; }

        [Desc("发送时间\t")]
        public DateTime Msg_Time { get; set; }

        [Desc("操作员")]
        public String Msg_User_no { get; set; }

        [Desc("操作员")]
        [Derive("oper.Name")]
        public String Msg_User_name { get; set; }
    }
}
