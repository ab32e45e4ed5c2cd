/*
 * Stores one receipt print template per Id: its layout text, detail row spacing, header settings,
 * a default marker and a flag about which branches it shows for. Per-branch grants are kept in
 * PrintTemplateBranchGrant under the template code.
 */
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    [Desc("小票打印模板")]
    [Table("InvoicePrintTemplate")]
    public class InvoicePrintTemplate : Entity
    {
        [PK]
        [Desc("模板编码")]
        public string Id { set; get; }
        [Title]
        [Desc("模板名称")]
        public string Name { set; get; }
        [Desc("模板内容")]
        public string Context { set; get; }
        [Desc("明细项行间距")]
        public double DetailItemRowHeight { set; get; }
        [Desc("显示使用门店标志")]
        public string BranchGrantFlag { set; get; }
        [Desc("默认模板")]
        [CharBool]
        public bool DefaultValue { set; get; }
        [Desc("头部设置信息")]
        public string HeaderSetting { set; get; }

    }

}
