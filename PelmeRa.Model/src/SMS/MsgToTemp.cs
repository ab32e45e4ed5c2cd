/*
 * Maps the Msg_To_Temp table of SMS messages, with the same message fields as MsgTo plus four
 * recipient fields. Those recipient fields derive from the literal '', so rows read through this
 * model come back with them as empty strings. Any recipient values must be set in memory. The
 * operator's name comes from the Operator join under alias b.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.SMS
{
    /// <summary>
    /// 短信发送临时存储Model
    /// </summary>
    [Table("Msg_To_Temp")]
    [Desc("短信发送临时存储表")]
    [JoinTables(" left join Operator b on b.Id = a.Msg_User_no \r\n                   left join Msg_To c on c.Msg_ID = a.Msg_ID ")]
    public class MsgToTemp : Entity
    {


        [PK]
        [Desc("信息编码")]
        public String Msg_ID { get; set; }

        [Desc("手机号码")]
        public String Msg_To { get; set; }

        /// <summary>
        /// 接收人属性
        /// </summary>
        [Desc("接收人属性")]
        [Derive("''")]
        public string Msg_To_TypeId { get; set; }

        /// <summary>
        /// 接收人属性
        /// </summary>
        [Desc("接收人属性")]
        [Derive("''")]
        public string Msg_To_Type { get; set; }

        /// <summary>
        /// 接收人编码
        /// </summary>
        [Desc("接收人编码")]
        [Derive("''")]
        public string Msg_To_Id { get; set; }

        /// <summary>
        /// 接收人
        /// </summary>
        [Desc("接收人")]
        [Derive("''")]
        public string Msg_To_Name { get; set; }

        [Desc("内容")]
        public String Msg_Title { get; set; }

        [Desc("发送时间\t")]
        public DateTime Msg_Time { get; set; }

        [Desc("操作员")]
        public String Msg_User_no { get; set; }

        /// <summary>
        /// Joined on b, matching Msg_User_no to Operator.Id.
        /// </summary>
        [Desc("操作员")]
        [Derive("b.Name")]
        public String Msg_User_name { get; set; }

    }
}
