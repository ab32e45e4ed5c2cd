using LanteTec.Model;

namespace PelmeRa.Model.SMS
{
    /// <summary>
    /// 参数信息表
    /// </summary>
    [Table("SmsParameter")]
    [Desc("参数信息表")]
    [JoinTables(" left join SmsTemplateCls b on b.Id = a.SmsTemplateClsId")]
    public class SmsParameter : Entity
    {

        /// <summary>
        /// 参数编码
        /// </summary>
        [PK]
        [Desc("参数编码")]
        public string Id { get; set; }

        /// <summary>
        /// 参数名称
        /// </summary>
        [Desc("参数名称")]
        public string Name { get; set; }

        /// <summary>
        /// 类别编码
        /// </summary>
        [Desc("类别编码")]
        public string SmsTemplateClsId { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        [Desc("类别名称")]
        [Derive("b.Name")]
        public string SmsTemplateClsName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
