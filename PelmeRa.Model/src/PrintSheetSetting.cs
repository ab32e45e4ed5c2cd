/*
 * Holds one content font size as the font setting for printing sheets, mapped to the
 * PrintSheetSetting table.
 */
using System.Data.Common;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 单据字体打印设置模板
    /// </summary>
    [TableAttribute("PrintSheetSetting"), DescAttribute("单据打印字体设置")]
    public class PrintSheetSetting : Entity
    {
        #region 字段

        [DescAttribute("字体大小")]
        public int ContentFontSize { get; set; }
        #endregion
    }
}
