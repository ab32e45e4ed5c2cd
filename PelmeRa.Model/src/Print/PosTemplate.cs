/*
 * Maps a receipt print template to the PosTemplate table: its name, width, layout XML, memo and a
 * set of print switches. The template type name is derived in SQL from EvtatixTakeFlag.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Print
{
    [Table("PosTemplate")]
    [Desc("小票打印格式表")]
    public class PosTemplate : Entity
    {
        [PK]
        [Desc("小票模板编码")]
        public string Id { get; set; } 

        [Desc("小票模板名称")]
        public string Name { get; set; } 

        /// <summary>
        /// The switches here carry CharBool but are typed string, not bool, so code reading them
        /// gets the stored text itself.
        /// </summary>
        [Desc("系统默认模板")]
        [CharBool]
        public string SysDefaultFlag { get; set; } 

        [Desc("模板高度")]
        public string TemplateWidth { get; set; } 

        [Desc("不打印生鲜商品的单价和数量")]
        [CharBool]
        public string FreshNotPrintPriceAndNum { get; set; } 

        [Desc("商品名称过长时自动换行")]
        [CharBool]
        public string PrintAutoLine { get; set; } 

        [Desc("实价打印三位小数")]
        [CharBool]
        public string PrintSalePriceDecimal { get; set; } 

        [Desc("小票打印格式")]
        public string XML { get; set; } 

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("模版类型")]
        [CharBool]
        public string EvtatixTakeFlag { get; set; }

        /// <summary>
        /// A null EvtatixTakeFlag counts as '0'. Any value other than '0' or '1' gives a null name.
        /// </summary>
        [Desc("模版类型名称")]
        [Derive(@"(case isnull(a.EvtatixTakeFlag,'0') 
                  when '0' then '门店'
                  when '1' then '外卖' end)")]
        public string EvtatixTakeFlagName { get; set; }

        [Desc("打印口袋信息")]
        [CharBool]
        public string PrintCartFlag { get; set; }
    }
}
