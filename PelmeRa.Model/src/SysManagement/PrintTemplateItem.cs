/*
 * Maps the InvoicePrintSetting table, whose rows each describe one tax invoice print item by code,
 * display name, item type and data type.
 */
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    [Desc("税控发票打印设置项")]
    [Table("InvoicePrintSetting")]
    public class PrintTemplateItem : Entity
    {
        [PK]
        [Desc("打印项编码")]
        public string PrintItemId { set; get; }
        [Title]
        [Desc("打印项名称")]
        public string PrintItemName { set; get; }
        [Desc("打印项类别")]
        public string PrintItemType{ set; get; }
        [Desc("打印项数据类型")]
        public string PrintDataType { set; get; }
    }
}
