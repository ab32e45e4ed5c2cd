/*
 * Describes one column setting of a configurable report: the field it shows, its title, width,
 * order, format, aggregate, and whether it is visible or printable. The join to ReportCustomDialog
 * on ReportDialogId supplies the pop-up dialog's SheetType and ReflectClass. IsVisible and
 * IsPrintable are stored as "1"/"0" text, and the two Bool properties convert that text to and
 * from bool.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 动态报表列设置
    /// </summary>
    [Table("ReportColConfig")]
    [Desc("列配置")]
    [Join("ReportCustomDialog","p", "p.ReportDialogId = a.ReportDialogId")]
    public class ReportColConfig : Entity
    {
        /// <summary>
        /// Id
        /// </summary>
        [PK]
        [Desc("Id")]
        public int Id { get; set; }
        /// <summary>
        /// 报表Id
        /// </summary>
        [Desc("报表Id")]
        public int ReportId { get; set; }
        /// <summary>
        /// 顺序号
        /// </summary>
        [Desc("顺序号")]
        public int Sequence { get; set; }
        /// <summary>
        /// 窗体宽度
        /// </summary>
        [Desc("窗体宽度")]
        public int Width { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        [Desc("标题")]
        public string Title { get; set; }
        /// <summary>
        /// 字段名
        /// </summary>
        [Desc("字段名")]
        public string FieldName { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        [Desc("数据类型")]
        public string DataType { get; set; }
        /// <summary>
        /// 字符串格式
        /// </summary>
        [Desc("字符串格式")]
        public string StringFormat { get; set; }
        /// <summary>
        /// 是否显示
        /// </summary>
        [Desc("是否显示")]
        public string IsVisible { get; set; }
        /// <summary>
        /// 聚集函数
        /// </summary>
        [Desc("聚集函数")]
        public string AggrFunc { get; set; }
        /// <summary>
        /// 是否可打印
        /// </summary>
        [Desc("是否打印")]
        public string IsPrintable { get; set; }
        /// <summary>
        /// 弹出对话框ID
        /// </summary>
        [Desc("弹出对话框ID")]
        public int ReportDialogId { get; set; }
        /// <summary>
        /// 弹出对话框sheettype
        /// </summary>
        [Desc("弹出对话框标识符")]
        [Derive("p.SheetType")]
        public string DialogSheetType { get; set; }
        /// <summary>
        /// 弹出对话框反射程序类
        /// </summary>
        [Desc("弹出对话框反射程序类")]
        [Derive("p.ReflectClass")]
        public string DialogReflectClass { get; set; }

        /// <summary>
        /// 是否显示
        /// </summary>
        [Desc("是否显示")]
        [Calc]
        public bool IsVisibleBool
        {
            get
            {
                // Only the exact text "1" reads as true; null, "0", "Y" or " 1" all read as false.
                _isVisibleBool = IsVisible == "1";
                return _isVisibleBool;
            }
            set
            {
                _isVisibleBool = value;
                // Writes the text form back, so setting false turns a stored "Y" into "0".
                // IsVisible remains the value that counts.
                IsVisible = value ? "1" : "0";
            }
        }
        /// <summary>
        /// Overwritten by each get and set; no member returns it without first recomputing it from
        /// IsVisible.
        /// </summary>
        bool _isVisibleBool = false;
        /// <summary>
        /// 是否打印
        /// </summary>
        [Desc("是否打印")]
        [Calc]
        public bool IsPrintableBool
        {
            get
            {
                // Same rule as visibility: only the exact text "1" is true.
                _isPrintableBool = IsPrintable == "1";
                return _isPrintableBool;
            }
            set
            {
                _isPrintableBool = value;
                // Keeps IsPrintable in "1"/"0" form, so the string and bool agree after any set.
                IsPrintable = value ? "1" : "0";
            }
        }
        /// <summary>
        /// Mirrors the last printable value read or written; IsPrintable stays the stored value
        /// that counts.
        /// </summary>
        bool _isPrintableBool = false;

    }
}
