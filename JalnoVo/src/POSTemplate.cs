/*
 * Holds one print template with its XML and layout settings. Width, price decimals and every flag
 * are stored as strings, and nothing here parses them.
 */
namespace JalnoVo
{
    public class POSTemplate
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string TemplateWidth { get; set; }
        public string FreshNotPrintPriceAndNum { get; set; }
        public string PrintAutoLine { get; set; }//是否分栏打印
        public string PrintSalePriceDecimal { get; set; }//销售价位数
        public string XML { get; set; }
        public string SysDefaultFlag { get; set; }
        public string Memo { get; set; }
        public string EvtatixTakeFlag { get; set; }//是否栋栋鸟小票
        public string PrintCartFlag { get; set; }
    }
}
