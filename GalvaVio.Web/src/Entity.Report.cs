/*
 * Plain data holders for reports. ReportColSetting describes one output column: its title, width,
 * display order, printing flag and frozen state. ReportCondiItem describes one condition
 * parameter: its type, default, validators, column or SQL mapping, and entered values.
 */
using System.Web;
using GalvaVio.Web.DataAccess;

namespace GalvaVio.Web
{
    public class ReportColSetting
    {
        public int Id { get; set; }
        public string ColName { get; set; }
        public bool IsPrintable { get; set; }
        public int Width { get; set; }
        public string Title { get; set; }
        public int DisplayIndex { get; set; }
        /// <summary>
        /// 当前单元格是否为冻结列
        /// </summary>
        public bool IsFrozen { get; set; }
    }

    public class ReportCondiItem
    {
        /// <summary>
        /// 记录行ＩＤ
        /// </summary>
        public int Id;
        public string ParamName;
        public string ParamDesc;
        public string ParamType;
        public string ParamInfo;
        public string DefaultValue;

        public bool IsFilterField { get; set; }
        public string MapSql { get; set; }
        public string Validators { get; set; }
        public string MapColumn { get; set; }
        public object Param { get; set; }
        public int Width { get; set; }
        public bool IsDisabled { get; set; }
        public bool IsShow { get; set; }
        public object Operator { get; set; }
        /// <summary>
        /// Value1 and Value2 start as empty strings, while the other string members start as null.
        /// </summary>
        public string Value1 = "";
        public string Value2 = "";
    }
}
