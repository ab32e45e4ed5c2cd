// Replacement for Aspose.Cells' Workbook, WorksheetCollection and Worksheet: the members that
// 025 calls, kept on an NPOI workbook (a new one is .xlsx with "Sheet1"; a file is opened as .xls
// or .xlsx by its content).
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Aspose.Cells
{
    /// <summary>
    /// Aspose.Cells' SaveFormat has many members; here only Xlsx exists, and Save writes an .xlsx
    /// file whatever value it is given.
    /// </summary>
    public enum SaveFormat { Xlsx }

    public class Workbook
    {
        internal readonly IWorkbook Book;
        private readonly Dictionary<string, ICellStyle> _styles = new Dictionary<string, ICellStyle>();
        private readonly Dictionary<string, IFont> _fonts = new Dictionary<string, IFont>();

        public Workbook()
        {
            Book = new XSSFWorkbook();
            Book.CreateSheet("Sheet1");
            Worksheets = new WorksheetCollection(this);
        }

        public Workbook(string file)
        {
            using (FileStream fs = File.OpenRead(file))
            {
                Book = WorkbookFactory.Create(fs);
            }
            Worksheets = new WorksheetCollection(this);
        }

        public WorksheetCollection Worksheets { get; private set; }

        public Style CreateStyle()
        {
            return new Style();
        }

        /// <summary>Writes the workbook to the stream and leaves the stream open.</summary>
        public void Save(Stream stream, SaveFormat saveFormat)
        {
            // Aspose.Cells converts an .xls workbook when it is saved as Xlsx; this stub throws
            // NotSupportedException instead.
            if (!(Book is XSSFWorkbook))
            {
                throw new NotSupportedException("An .xls workbook can't be saved as " + saveFormat);
            }
            // NPOI closes the stream it writes to, so it writes to a copy first.
            using (MemoryStream ms = new MemoryStream())
            {
                Book.Write(ms);
                byte[] bytes = ms.ToArray();
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public void CalculateFormula(bool ignoreError)
        {
            IFormulaEvaluator evaluator = Book.GetCreationHelper().CreateFormulaEvaluator();
            for (int s = 0; s < Book.NumberOfSheets; s++)
            {
                foreach (IRow row in Book.GetSheetAt(s))
                {
                    foreach (ICell cell in row.Cells)
                    {
                        if (cell.CellType != CellType.Formula) continue;
                        try
                        {
                            evaluator.EvaluateFormulaCell(cell);
                        }
                        catch (Exception)
                        {
                            if (!ignoreError) throw;
                        }
                    }
                }
            }
        }

        /// <summary>One NPOI style per distinct Style value, so cells sharing a look share a style.</summary>
        internal ICellStyle ToCellStyle(Style style)
        {
            string key = style.Key();
            ICellStyle cs;
            if (_styles.TryGetValue(key, out cs)) return cs;
            cs = Book.CreateCellStyle();
            cs.Alignment = style.HorizontalAlignment == TextAlignmentType.Left ? HorizontalAlignment.Left
                : style.HorizontalAlignment == TextAlignmentType.Center ? HorizontalAlignment.Center : HorizontalAlignment.General;
            cs.VerticalAlignment = style.VerticalAlignment == TextAlignmentType.Left ? VerticalAlignment.Top
                : style.VerticalAlignment == TextAlignmentType.Center ? VerticalAlignment.Center : VerticalAlignment.Bottom;
            cs.BorderLeft = Border.ToNpoi(style.Borders[BorderType.LeftBorder].LineStyle);
            cs.BorderRight = Border.ToNpoi(style.Borders[BorderType.RightBorder].LineStyle);
            cs.BorderTop = Border.ToNpoi(style.Borders[BorderType.TopBorder].LineStyle);
            cs.BorderBottom = Border.ToNpoi(style.Borders[BorderType.BottomBorder].LineStyle);
            if (!string.IsNullOrEmpty(style.Custom))
            {
                cs.DataFormat = Book.CreateDataFormat().GetFormat(style.Custom);
            }
            else if (style.Number != 0)
            {
                cs.DataFormat = (short)style.Number;
            }
            // The colour only reaches .xlsx workbooks and is dropped for an .xls one, whereas
            // Aspose.Cells applies a foreground colour in both formats.
            if (style.ForegroundColor.A != 0 && cs is XSSFCellStyle)
            {
                ((XSSFCellStyle)cs).SetFillForegroundColor(new XSSFColor(style.ForegroundColor));
            }
            if (style.Font.Name != null || style.Font.Size != 0 || style.Font.IsBold)
            {
                cs.SetFont(ToFont(style.Font));
            }
            _styles.Add(key, cs);
            return cs;
        }

        private IFont ToFont(Font font)
        {
            string key = font.Name + "|" + font.Size + "|" + font.IsBold;
            IFont f;
            if (_fonts.TryGetValue(key, out f)) return f;
            f = Book.CreateFont();
            IFont def = Book.GetFontAt(0);
            f.FontName = font.Name ?? def.FontName;
            f.FontHeightInPoints = font.Size != 0 ? (short)font.Size : def.FontHeightInPoints;
            f.IsBold = font.IsBold;
            _fonts.Add(key, f);
            return f;
        }
    }

    public class WorksheetCollection
    {
        private readonly Workbook _book;

        internal WorksheetCollection(Workbook book)
        {
            _book = book;
        }

        public int Count
        {
            get { return _book.Book.NumberOfSheets; }
        }

        public Worksheet this[int index]
        {
            get { return new Worksheet(_book, _book.Book.GetSheetAt(index)); }
        }

        /// <summary>The sheet of that name, or null when there is none.</summary>
        public Worksheet this[string name]
        {
            get
            {
                ISheet sheet = _book.Book.GetSheet(name);
                return sheet == null ? null : new Worksheet(_book, sheet);
            }
        }

        /// <summary>Adds a sheet at the end and returns its index.</summary>
        public int Add(string sheetName)
        {
            _book.Book.CreateSheet(sheetName);
            return _book.Book.NumberOfSheets - 1;
        }
    }

    public class Worksheet
    {
        private readonly Workbook _book;
        internal readonly ISheet Sheet;

        internal Worksheet(Workbook book, ISheet sheet)
        {
            _book = book;
            Sheet = sheet;
            Cells = new Cells(book, sheet);
            Comments = new CommentCollection(book, sheet);
        }

        public string Name
        {
            get { return Sheet.SheetName; }
            set { _book.Book.SetSheetName(_book.Book.GetSheetIndex(Sheet), value); }
        }

        public Cells Cells { get; private set; }

        public CommentCollection Comments { get; private set; }

        /// <summary>Widens every used column to its content.</summary>
        public void AutoFitColumns()
        {
            int last = -1;
            foreach (IRow row in Sheet)
            {
                last = Math.Max(last, row.LastCellNum - 1);
            }
            for (int c = 0; c <= last; c++)
            {
                Sheet.AutoSizeColumn(c, true);
            }
        }
    }
}
