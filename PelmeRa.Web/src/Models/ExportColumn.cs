/*
 * Describes one column of an exported result: its position and width, captions, data and business
 * types, alignment, sorting, formatting, footer text and value, aggregation mode, visibility and
 * printability. Every member is a plain auto-property with no checks, so values stay null, zero or
 * false until set.
 */
using System;
using System.Web;

namespace PelmeRa.Web.Models
{
    /// <summary>
    /// 导出结果列定义
    /// </summary>
    public class ExportColumn
    {
        public string ColDataType { get; set; }

        public string bizType { get; set; }

        public int Index { get; set; }

        public string Align { get; set; }

        public string Type { get; set; }

        public bool IsNestedChildCol { get; set; }

        public string Sort { get; set; }

        public string FormatString { get; set; }

        public string FooterText { get; set; }

        public string FooterValue { get; set; }

        public bool Printable { get; set; }

        public bool IsNumber { get; set; }

        public bool IsDate { get; set; }

        public string AggrMode { get; set; }

        public string Name { get; set; }

        public int Width { get; set; }

        public string Caption { get; set; }

        public string Caption2 { get; set; }

        public bool Visible { get; set; }

        public int Id { get; set; }

        public string DefaultColName { get; set; }

        public string Scope { get; set; }
    }
}
