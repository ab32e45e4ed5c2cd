/*
 * Defines ReportDefaultValue, an Id and Name row of its table, and DictItem, a serializable text
 * and value option whose constructors chain down to the one that sets all four fields.
 */
using LanteTec.Model;
using System;

namespace PelmeRa.Model.Report
{
    /// <summary>
    /// 报表默认值
    /// </summary>
    [Table("ReportDefaultValue")]
    [Desc("报表自定义数据")]
    public class ReportDefaultValue : Entity
    {
        /// <summary>
        /// 自定义数据编码
        /// </summary>
        [Desc("自定义数据Id")]
        [PK()]
        public string Id { get; set; }

        /// <summary>
        /// 自定义数据名称
        /// </summary>
        [Desc("自定义数据名称")]
        public string Name { get; set; }

    }

    /// <summary>
    /// 选项-主要用于Dropdown控件
    /// </summary>
    [Serializable]
    public  class DictItem : Entity
    {
        /// <summary>
        /// Chains with empty text and value.
        /// </summary>
        public DictItem() :
            this("", "")
        {
        }

        /// <summary>
        /// Defaults Sequence to 0 and IsVisible to true.
        /// </summary>
        public DictItem(string text, string value) :
            this(text, value, 0, true)
        {
        }

        public DictItem(string text, string value, int sequence, bool isVisible)
        {
            Text = text;

            Value = value;

            Sequence = sequence;

            IsVisible = isVisible;
        }

        /// <summary>
        /// Text and Value have protected setters, so outside the constructors only DictItem or a
        /// subclass can change them; Sequence and IsVisible stay public.
        /// </summary>
        public string Text { get; protected set; }

        public string Value { get; protected set; }

        public int Sequence { get; set; }

        public bool IsVisible { get; set; }
    }
}
