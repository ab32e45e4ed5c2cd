// Replacement for Aspose.Cells' Cells, Cell, Range, StyleFlag and comments: the members that 025
// calls, writing into the NPOI sheet of a Workbook.
using System;
using System.Collections.Generic;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Aspose.Cells
{
    public class Cells
    {
        private readonly Workbook _book;
        private readonly ISheet _sheet;

        internal Cells(Workbook book, ISheet sheet)
        {
            _book = book;
            _sheet = sheet;
        }

        public Cell this[int row, int column]
        {
            get
            {
                IRow r = _sheet.GetRow(row) ?? _sheet.CreateRow(row);
                return new Cell(_book, r.GetCell(column) ?? r.CreateCell(column));
            }
        }

        public void Merge(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            Merge(firstRow, firstColumn, totalRows, totalColumns, false);
        }

        /// <summary>
        /// Merges the area. A one-cell area is left as it is. With mergeConflict, merged areas
        /// that overlap it are taken into one merge with it; without, an overlap throws.
        /// </summary>
        public void Merge(int firstRow, int firstColumn, int totalRows, int totalColumns, bool mergeConflict)
        {
            if (totalRows < 1 || totalColumns < 1 || totalRows * totalColumns < 2)
            {
                return;
            }
            CellRangeAddress area = new CellRangeAddress(firstRow, firstRow + totalRows - 1, firstColumn, firstColumn + totalColumns - 1);
            for (int i = _sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                CellRangeAddress old = _sheet.GetMergedRegion(i);
                if (old.LastRow < area.FirstRow || old.FirstRow > area.LastRow || old.LastColumn < area.FirstColumn || old.FirstColumn > area.LastColumn) continue;
                if (!mergeConflict)
                {
                    throw new InvalidOperationException("Cannot merge: the area overlaps the merged area " + old.FormatAsString());
                }
                area = new CellRangeAddress(Math.Min(area.FirstRow, old.FirstRow), Math.Max(area.LastRow, old.LastRow),
                    Math.Min(area.FirstColumn, old.FirstColumn), Math.Max(area.LastColumn, old.LastColumn));
                _sheet.RemoveMergedRegion(i);
                i = _sheet.NumMergedRegions;
            }
            _sheet.AddMergedRegion(area);
        }

        public Range CreateRange(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            return new Range(this, firstRow, firstColumn, totalRows, totalColumns);
        }

        /// <summary>Removes every cell and merged area of the sheet.</summary>
        public void Clear()
        {
            List<IRow> rows = new List<IRow>();
            foreach (IRow row in _sheet)
            {
                rows.Add(row);
            }
            foreach (IRow row in rows)
            {
                _sheet.RemoveRow(row);
            }
            for (int i = _sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                _sheet.RemoveMergedRegion(i);
            }
        }

        /// <summary>Height in points.</summary>
        public void SetRowHeight(int row, double height)
        {
            IRow r = _sheet.GetRow(row) ?? _sheet.CreateRow(row);
            r.HeightInPoints = (float)height;
        }

        /// <summary>Width in characters (at most 255).</summary>
        public void SetColumnWidth(int column, double width)
        {
            _sheet.SetColumnWidth(column, (int)(Math.Min(width, 255) * 256));
        }
    }

    public class Cell
    {
        private readonly Workbook _book;
        private readonly ICell _cell;

        internal Cell(Workbook book, ICell cell)
        {
            _book = book;
            _cell = cell;
        }

        /// <summary>
        /// Puts text as text, numbers as numbers, bools as bools and dates as dates (a cell with no
        /// number format gets a date format); null and DBNull leave the cell blank.
        /// </summary>
        public void PutValue(object value)
        {
            if (value == null || value is DBNull)
            {
                _cell.SetCellType(CellType.Blank);
            }
            else if (value is string)
            {
                _cell.SetCellValue((string)value);
            }
            else if (value is bool)
            {
                _cell.SetCellValue((bool)value);
            }
            else if (value is DateTime)
            {
                _cell.SetCellValue((DateTime)value);
                Style style = GetStyle();
                if (style.Number == 0 && string.IsNullOrEmpty(style.Custom))
                {
                    style.Custom = "yyyy-mm-dd hh:mm:ss";
                    SetStyle(style);
                }
            }
            else if (value is int || value is long || value is short || value is byte || value is float
                || value is double || value is decimal || value is uint || value is ulong || value is ushort || value is sbyte)
            {
                _cell.SetCellValue(Convert.ToDouble(value));
            }
            else
            {
                _cell.SetCellValue(value.ToString());
            }
        }

        public void SetStyle(Style style)
        {
            _cell.CellStyle = _book.ToCellStyle(style);
        }

        /// <summary>A copy of the cell's style: changing it changes the cell only through SetStyle.</summary>
        public Style GetStyle()
        {
            return Style.From(_book.Book, _cell.CellStyle);
        }
    }

    public class StyleFlag
    {
        public bool Borders { get; set; }
        public bool FontName { get; set; }
    }

    public class Range
    {
        private readonly Cells _cells;
        private readonly int _firstRow, _firstColumn, _totalRows, _totalColumns;

        internal Range(Cells cells, int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            _cells = cells;
            _firstRow = firstRow;
            _firstColumn = firstColumn;
            _totalRows = totalRows;
            _totalColumns = totalColumns;
        }

        /// <summary>Sets, on every cell of the range, the parts of the style that the flag names.</summary>
        public void ApplyStyle(Style style, StyleFlag flag)
        {
            for (int r = _firstRow; r < _firstRow + _totalRows; r++)
            {
                for (int c = _firstColumn; c < _firstColumn + _totalColumns; c++)
                {
                    Cell cell = _cells[r, c];
                    Style s = cell.GetStyle();
                    if (flag.Borders)
                    {
                        foreach (BorderType b in Enum.GetValues(typeof(BorderType)))
                        {
                            s.Borders[b].LineStyle = style.Borders[b].LineStyle;
                        }
                    }
                    if (flag.FontName)
                    {
                        s.Font.Name = style.Font.Name;
                    }
                    cell.SetStyle(s);
                }
            }
        }
    }

    public class CommentCollection
    {
        private readonly Workbook _book;
        private readonly ISheet _sheet;
        /// <summary>
        /// Only comments added through this object are listed, and each Worksheet lookup builds a
        /// new collection. Comments already in an opened file, or added through another lookup, are
        /// therefore not reachable by index, unlike Aspose.Cells, whose Comments covers every
        /// comment on the sheet.
        /// </summary>
        private readonly List<Comment> _comments = new List<Comment>();

        internal CommentCollection(Workbook book, ISheet sheet)
        {
            _book = book;
            _sheet = sheet;
        }

        /// <summary>Adds an empty comment to the cell and returns its index.</summary>
        public int Add(int row, int column)
        {
            IDrawing drawing = _sheet.DrawingPatriarch ?? _sheet.CreateDrawingPatriarch();
            IClientAnchor anchor = _book.Book.GetCreationHelper().CreateClientAnchor();
            anchor.Row1 = row;
            anchor.Col1 = column;
            anchor.Row2 = row + 3;
            anchor.Col2 = column + 2;
            IComment comment = drawing.CreateCellComment(anchor);
            IRow r = _sheet.GetRow(row) ?? _sheet.CreateRow(row);
            (r.GetCell(column) ?? r.CreateCell(column)).CellComment = comment;
            _comments.Add(new Comment(_book, comment));
            return _comments.Count - 1;
        }

        public Comment this[int index]
        {
            get { return _comments[index]; }
        }
    }

    public class Comment
    {
        private readonly Workbook _book;
        private readonly IComment _comment;

        internal Comment(Workbook book, IComment comment)
        {
            _book = book;
            _comment = comment;
        }

        public string Note
        {
            get { return _comment.String == null ? null : _comment.String.String; }
            set { _comment.String = _book.Book.GetCreationHelper().CreateRichTextString(value); }
        }
    }
}
