/*
 * Holds one header or footer field of a printed sheet: its region, field name, title, format and
 * display order, tied to a main print setting by RptId.
 */
using System.Data.Common;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 单据头尾打印设置
    /// </summary>
    [TableAttribute("PrintFieldSetting"), DescAttribute("单据头尾打印设置")]
    public class PrintFieldSetting : Entity
    {
        #region 字段

        [PK, DescAttribute("ID")]
        public int Id { get; set; }

        /// <summary>
        /// PrintMainSetting.Details names this column in OneToMany, so its value is the Id of the
        /// owning main setting.
        /// </summary>
        [DescAttribute("报表ID")]
        public int RptId { get; set; }

        [DescAttribute("报表区域")]
        public string Region { get; set; }

        [DescAttribute("字段名称")]
        public string FieldName { get; set; }

        [DescAttribute("标题")]
        public string Title { get; set; }

        [DescAttribute("内容格式")]
        public string Format { get; set; }

        [DescAttribute("显示顺序")]
        public int Sort { get; set; }
        #endregion
    }
}
