/*
 * Maps SMS template categories, which form a tree through ParentId. The table joins to itself
 * under alias p for the parent's name and to SysSheetTemplate under b for the sheet name.
 */
using LanteTec.Model;

namespace PelmeRa.Model.SMS
{
    /// <summary>
    /// 短信模板类别信息Model
    /// </summary>
    [Table("SmsTemplateCls")]
    [Desc("短信模板类别信息")]
    [JoinTables(" left join SysSheetTemplate b on b.SheetType = a.SheetType\r\n                   left join SmsTemplateCls p on p.Id=a.ParentId")]
    public class SmsTemplateCls : Entity
    {
        [PK]
        [Desc("类别编码")]
        public string Id { get; set; }

        [Desc("类别名称")]
        public string Name { get; set; }

        [Desc("上级类别")]
        public string ParentId { get; set; }

        /// <summary>
        /// PName comes from the self join on p, so a top-level category, or one whose parent row is
        /// missing, gets no parent name.
        /// </summary>
        [Derive("p.Name")]
        [Desc("上级类别名称")]
        public string PName { get; set; }

        [Desc("单据类型")]
        public string SheetType { get; set; }

        [Desc("单据名称")]
        [Derive("b.SheetName")]
        public string SheetName { get; set; }

        [Desc("允许群发")]
        [CharBool]
        public bool GroupSendFlag { get; set; }

        [Desc("允许删除")]
        [CharBool]
        public bool DeleteFlag { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

    }
}
