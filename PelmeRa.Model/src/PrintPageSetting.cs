/*
 * Maps table PrintPageSetting, which holds one paper size, four paddings and a Block string per
 * string Id for printing sheets. The unit of the measures is not fixed here.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Table("PrintPageSetting")]
    [Desc("单据打印纸张设置")]
    public class PrintPageSetting:Entity
    {
        [PK]
        public string Id { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double PaddingLeft { get; set; }
        public double PaddingRight { get; set; }
        public double PaddingTop { get; set; }
        public double PaddingBottom { get; set; }
        public string Block { get; set; }
    }
}
