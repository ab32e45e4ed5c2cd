// Replacement for Aspose.Cells' Style, Font, borders and alignment types: the members that 025
// calls, as plain values that Workbook turns into NPOI cell styles.
using System.Collections.Generic;
using System.Drawing;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    /// <summary>
    /// Only three members here, while Aspose.Cells' enum also has Top, Bottom, Right and others;
    /// Style.From therefore reads a top vertical alignment as Left, and ToCellStyle maps Left back
    /// to Top.
    /// </summary>
    public enum TextAlignmentType { General, Left, Center }

    public enum BorderType { LeftBorder, RightBorder, TopBorder, BottomBorder }

    public enum CellBorderType { None, Thin }

    public class Font
    {
        public string Name { get; set; }
        /// <summary>Points; 0 keeps the workbook's default size.</summary>
        public int Size { get; set; }
        public bool IsBold { get; set; }
    }

    public class Border
    {
        public CellBorderType LineStyle { get; set; }

        internal static BorderStyle ToNpoi(CellBorderType type)
        {
            return type == CellBorderType.Thin ? BorderStyle.Thin : BorderStyle.None;
        }
    }

    public class BorderCollection
    {
        private readonly Dictionary<BorderType, Border> _borders = new Dictionary<BorderType, Border>();

        public Border this[BorderType type]
        {
            get
            {
                Border b;
                if (!_borders.TryGetValue(type, out b))
                {
                    b = new Border();
                    _borders.Add(type, b);
                }
                return b;
            }
        }
    }

    public class Style
    {
        public Style()
        {
            Font = new Font();
            Borders = new BorderCollection();
        }

        public TextAlignmentType HorizontalAlignment { get; set; }
        public TextAlignmentType VerticalAlignment { get; set; }
        public Font Font { get; private set; }
        public BorderCollection Borders { get; private set; }
        /// <summary>Built-in number format index (0 = General).</summary>
        public int Number { get; set; }
        /// <summary>Custom number format; it wins over Number when set.</summary>
        public string Custom { get; set; }
        public Color ForegroundColor { get; set; }

        internal string Key()
        {
            return string.Join("|", HorizontalAlignment, VerticalAlignment, Font.Name, Font.Size, Font.IsBold,
                Borders[BorderType.LeftBorder].LineStyle, Borders[BorderType.RightBorder].LineStyle,
                Borders[BorderType.TopBorder].LineStyle, Borders[BorderType.BottomBorder].LineStyle,
                Number, Custom, ForegroundColor.ToArgb());
        }

        /// <summary>Reads an NPOI cell style back into a Style.</summary>
        internal static Style From(IWorkbook book, ICellStyle cs)
        {
            Style s = new Style();
            s.HorizontalAlignment = cs.Alignment == NPOI.SS.UserModel.HorizontalAlignment.Left ? TextAlignmentType.Left
                : cs.Alignment == NPOI.SS.UserModel.HorizontalAlignment.Center ? TextAlignmentType.Center : TextAlignmentType.General;
            s.VerticalAlignment = cs.VerticalAlignment == NPOI.SS.UserModel.VerticalAlignment.Top ? TextAlignmentType.Left
                : cs.VerticalAlignment == NPOI.SS.UserModel.VerticalAlignment.Center ? TextAlignmentType.Center : TextAlignmentType.General;
            s.Borders[BorderType.LeftBorder].LineStyle = FromNpoi(cs.BorderLeft);
            s.Borders[BorderType.RightBorder].LineStyle = FromNpoi(cs.BorderRight);
            s.Borders[BorderType.TopBorder].LineStyle = FromNpoi(cs.BorderTop);
            s.Borders[BorderType.BottomBorder].LineStyle = FromNpoi(cs.BorderBottom);
            string format = cs.GetDataFormatString();
            if (cs.DataFormat != 0)
            {
                if (BuiltinFormats.GetBuiltinFormat(cs.DataFormat) == format) s.Number = cs.DataFormat;
                else s.Custom = format;
            }
            if (cs.FontIndex != 0)
            {
                IFont f = cs.GetFont(book);
                s.Font.Name = f.FontName;
                s.Font.Size = (int)f.FontHeightInPoints;
                s.Font.IsBold = f.IsBold;
            }
            return s;
        }

        private static CellBorderType FromNpoi(BorderStyle style)
        {
            return style == BorderStyle.None ? CellBorderType.None : CellBorderType.Thin;
        }
    }
}
