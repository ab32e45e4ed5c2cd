/*
 * Maps SMS templates keyed by an integer id, with the category name joined from SmsTemplateCls
 * under alias b, the template text in Describe, and settings for automatic sending.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.SMS
{
    /// <summary>
    /// 短信模板信息Model
    /// </summary>
    [Table("SmsTemplate")]
    [Desc("短信模板信息表")]
    [Join("SmsTemplateCls", "b", "b.id = a.SmsTemplateClsId")] 
    public class SmsTemplate : Entity
    {
        [PK]
        [Desc("模板编码")]
        public int Id { get; set; }

        [Title]
        [Desc("模板名称")]
        public string Name { get; set; }

        [Desc("类别编码")]
        public string SmsTemplateClsId { get; set; }

        [Desc("类别名称")]
        [Derive("b.Name")]
        public string SmsTemplateClsName { get; set; }

        [Desc("允许删除")]
        [CharBool]
        public bool AllowDeleteFlag { get; set; }

        [Desc("模板内容")]
        public string Describe { get; set; }

        [Desc("自动发送")]
        [CharBool]
        public bool AutoSendFlag { get; set; }

        /// <summary>
        /// AutoSendTime is a string while SendTime is a DateTime, so the automatic schedule is kept
        /// as text.
        /// </summary>
        [Desc("自动发送时间")]
        public string AutoSendTime { get; set; }

        [Desc("提前天数")]
        public int DataDays { get; set; }

        [Desc("发送时间")]
        public DateTime SendTime { get; set; }
    }
}
