/*
 * Builds an Excel workbook from a DataTable and a list of column descriptions, then writes it as
 * xlsx to a caller's stream. ExcelStream copies the visible columns into an all-string table and
 * writes optional title, export-info, query-condition and header rows through BuildSheetTitle. It
 * then fills data rows and an optional totals row, either on one sheet or split over several
 * sheets of at most SingleRows rows each. Every cell value passes through ConvertData, which can
 * also set a number format on a style. The workbook field is the shared state, so ExcelStream must
 * run before GetStream, and Dispose forces a collection and trims the process working set.
 */
using Aspose.Cells;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.IO;
using PelmeRa.Web.Models;
using System.Runtime.InteropServices;

namespace PelmeRa.Web.ExcelTool
{
    public class ExcelExporter2 : IDisposable
    {

        /// <summary>
        /// One workbook per exporter instance, starting with a single worksheet. The non-paged path
        /// writes to that sheet, and the paged path renames it and reuses it as its first page.
        /// </summary>
        Workbook fbook = new Workbook();
        private const int _cellLength = 32767;

        public void GetStream(Stream outputStream)
        {
            // Writes whatever ExcelStream has built; called first, it saves the default one-sheet
            // workbook.
            fbook.Save(outputStream, SaveFormat.Xlsx);
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="cols">需要显示的列</param>
        /// <param name="excelFormat">导出格式</param>
        /// <param name="isPagination">是否分页</param>
        public void ExcelStream(DataTable dt, List<ExportColumn> cols, ExcelFormat excelFormat,  bool isPagination = false, long SingleRows = 65535)
        {
            DateTime starTime = DateTime.Now;
            // With AppendIndex, a column captioned 序号 is reused by renaming it to _index__, the
            // name GetPrintData fills with row numbers. Otherwise a new column with Index -1 is
            // inserted, so ordering by Index puts it first. Either way the caller's cols list is
            // changed.
            if (excelFormat.AppendIndex)
            {
                var arr = cols.Find(c => c.Caption == "序号");
                if (arr == null)
                {
                    cols.Insert(0, new ExportColumn { ColDataType = "string", Index = -1, Align = "center", Caption = "序号", Caption2 = "", Name = "_index__", Visible = true });
                }
                else
                {
                    arr.Name = "_index__";
                }
            }
            // When AppendIndex has added a column the count is at least one, so this only fires
            // for an empty list without the index column.
            if (cols.Count < 1)
            {
                throw new Exception("无任何需要导出的数据");
            }
            // dic holds the visible columns keyed by Name, in list order. The header, data and
            // totals writers all walk it, so its order decides column positions. A duplicate Name
            // makes Add throw.
            Dictionary<string, ExportColumn> dic = new Dictionary<string, ExportColumn>();
            cols.Where(a => a.Visible).ToList().ForEach(a =>
            {
                dic.Add(a.Name, a);
            });
            dt = GetPrintData(dt, dic.Values.ToList(), excelFormat.AppendIndex);
            // Writes the header block to the first sheet and returns its height, which paging
            // needs in order to size pages; the paged path then clears and rewrites it.
            int rowindex = BuildSheetTitle(fbook.Worksheets[0].Cells, dic.Values.ToList(), excelFormat);
            if (isPagination)
            {
                //获取总页数
                int pagecount = (int)Math.Ceiling((double)dt.Rows.Count / (SingleRows - rowindex));
                long index = 0;
                for (int i = 0; i < pagecount; i++)
                {
                    // Page numbers in sheet names start at 0.
                    string sheetname = string.Format("{0}(第{1}页)", excelFormat.Title, i.ToString());
                    if (i > 0)
                    {
                        fbook.Worksheets.Add(sheetname);
                    }
                    else
                    {
                        fbook.Worksheets[i].Name = sheetname;
                    }
                    Cells cell = fbook.Worksheets[i].Cells;
                    // Drops what the earlier BuildSheetTitle call wrote to the first sheet, so the
                    // header is not written twice.
                    cell.Clear();
                    rowindex = BuildSheetTitle(cell, dic.Values.ToList(), excelFormat);
                    int totleData = (int)(SingleRows - rowindex);
                    // The last page takes only the rows left. In the example, page 2 starts at
                    // source index 92 and takes 8 rows instead of 46.
                    if (totleData > (dt.Rows.Count - index))
                    {
                        totleData = dt.Rows.Count - (int)index;
                    }
                    FillSheetData(cell, dt, dic, rowindex, (int)index, totleData);
                    // endrow is the first sheet row below the data, where the totals row goes.
                    int endrow = totleData + rowindex - 1 + 1;
                    // Totals are written only on the last page.
                    if (i == (pagecount - 1) && excelFormat.TotalData != null)
                    {
                        AppendTotalData(cell, dic, excelFormat.TotalData, rowindex,
                           endrow);
                        endrow++;
                    }
                    // Borders and font cover rows 0 to endrow - 1, header block included, across
                    // one column per visible column.
                    Range range = cell.CreateRange(0, 0, endrow, dt.Columns.Count);
                    Style style = GetBorderStyle();
                    range.ApplyStyle(style, new StyleFlag
                    {
                        Borders = true,
                        FontName = true,
                    });
                    fbook.Worksheets[i].AutoFitColumns();
                    // Advances by the full page size, which equals the rows written on every page
                    // except the last.
                    index += (SingleRows - rowindex);
                }
            }
            else
            {
                // Without paging, the header from the first BuildSheetTitle call stays, and data
                // starts just below it.
                Cells cell = fbook.Worksheets[0].Cells;
                fbook.Worksheets[0].Name = string.Format("{0}", excelFormat.Title);
                FillSheetData(cell, dt, dic, rowindex, 0, dt.Rows.Count);
                int endrow = rowindex + dt.Rows.Count;
                if (excelFormat.TotalData != null)
                {
                    AppendTotalData(cell, dic, excelFormat.TotalData, rowindex,
                        rowindex + dt.Rows.Count);
                    endrow++;
                }
                Style style = GetBorderStyle();
                Range range = cell.CreateRange(0, 0, endrow, dt.Columns.Count);
                range.ApplyStyle(style, new StyleFlag
                {
                    Borders = true,
                    FontName = true,
                });
                fbook.Worksheets[0].AutoFitColumns();
            }
            // Recalculates formulas in the workbook before it is saved.
            fbook.CalculateFormula(true);
            Console.WriteLine("转换保存所花时间：" + (DateTime.Now - starTime).TotalSeconds);
        }

        /// <summary>
        /// Stacks the optional blocks in a fixed order, with each helper writing at rowindex and
        /// advancing it. The result is the header height: 4 with every flag on and one-level
        /// headers, 5 with two-level headers.
        /// </summary>
        private int BuildSheetTitle(Cells cells, List<ExportColumn> cols, ExcelFormat excelFormat)
        {
            int rowindex = 0;
            if (excelFormat.AppendTitle)
            {
                AppendTitle(cells, cols.Count, excelFormat.Title, ref rowindex);
            }
            if (excelFormat.AppendExportInfo)
            {
                AppendExportInfo(cells, cols.Count, excelFormat.OperName, ref rowindex);
            }
            if (excelFormat.AppendQueryCondin)
            {
                AppendQueryCondin(cells, cols.Count, excelFormat.QueryParamStr, ref rowindex);
            }
            if (excelFormat.AppendDataHead)
            {
                AppendSheetDataHead(cells, cols, ref rowindex);
            }
            return rowindex;
        }

        /// <summary>
        /// 追加标题
        /// </summary>
        /// <param name="titleContent"></param>
        private void AppendTitle(Cells cells, int col, string titleContent, ref int rowindex)
        {
            // The title is always the first block, so the fixed row 0 equals rowindex here; the
            // merge spans all columns.
            cells.Merge(0, 0, 1, col);
            var style = GetBorderStyle();
            style.HorizontalAlignment = TextAlignmentType.Center;
            style.VerticalAlignment = TextAlignmentType.Center;
            style.Font.Size = 28;
            cells[rowindex, 0].SetStyle(style);
            cells[rowindex, 0].PutValue(titleContent);
            cells.SetRowHeight(0, 30);
            rowindex++;
        }

        /// <summary>
        /// 追加导出信息
        /// </summary>
        /// <param name="operName"></param>
        public void AppendExportInfo(Cells cells, int col, string operName, ref int rowindex)
        {
            cells.Merge(rowindex, 0, 1, col);
            var style = GetBorderStyle();
            style.HorizontalAlignment = TextAlignmentType.Left;
            style.VerticalAlignment = TextAlignmentType.Center;
            // The date is taken at the moment of export, not from the data.
            string content = "导出日期:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "; 操作员:" + operName;
            cells[rowindex, 0].SetStyle(style);
            cells[rowindex, 0].PutValue(content);
            rowindex++;
        }

        /// <summary>
        /// 追加查询条件
        /// </summary>
        public void AppendQueryCondin(Cells cells, int col, string content, ref int rowindex)
        {
            cells.Merge(rowindex, 0, 1, col);
            var style = GetBorderStyle();
            style.HorizontalAlignment = TextAlignmentType.Left;
            style.VerticalAlignment = TextAlignmentType.Center;
            string content2 = "查询条件：" + content;
            cells[rowindex, 0].SetStyle(style);
            cells[rowindex, 0].PutValue(content2);
            rowindex++;
        }

        /// <summary>
        /// 追加表头,支持分页
        /// </summary>
        public void AppendSheetDataHead(Cells cells, List<ExportColumn> cols, ref int rowindex)
        {
            var style = GetBorderStyle();
            style.HorizontalAlignment = TextAlignmentType.Center;
            style.VerticalAlignment = TextAlignmentType.Center;
            style.Font.IsBold = true;
            // When any column has Caption2, the header takes two rows. A column without Caption2
            // is merged over both rows. A run of adjacent columns sharing a Caption2 shows it once
            // in the top row, merged across the run, with each column's Caption below. Example
            // A(none), B(G), C(G), D(none): A and D span both rows, G spans B to C on top, and the
            // B and C captions go underneath.
            if (cols.Where(a => !string.IsNullOrWhiteSpace(a.Caption2)).Count() > 0)
            {
                string cap2 = string.Empty;
                int beginIndex = -1;
                int j = 0;
                bool appendCap = false;
                for (int i = 0; i < cols.Count; i++)
                {
                    ExportColumn col = cols[i];
                    if (!cap2.Equals(col.Caption2))//新的表头
                    {
                        if (!string.IsNullOrWhiteSpace(col.Caption2))//2级表头
                        {
                            cells[rowindex, i].PutValue(col.Caption2);
                            cells[rowindex, i].SetStyle(style);
                        }
                        // A change of Caption2 closes the previous run, from beginIndex up to i -
                        // 1. After a column without Caption2, this merges just that one top cell.
                        if (beginIndex != -1)
                        {
                            cells.Merge(rowindex, beginIndex, 1, i - beginIndex, true);
                            appendCap = false;
                        }
                        if (!string.IsNullOrWhiteSpace(col.Caption2))
                        {
                            appendCap = true;
                        }
                        beginIndex = i;
                    }
                    if (string.IsNullOrWhiteSpace(col.Caption2))
                    {
                        cells.Merge(rowindex, i, 2, 1);
                        cells[rowindex, i].PutValue(col.Caption);
                        cells[rowindex, i].SetStyle(style);
                        // Moving beginIndex here keeps the next group's run from starting before
                        // its own first column.
                        beginIndex = i;
                    }
                    else
                    {
                        cells[rowindex + 1, i].PutValue(col.Caption);
                        cells[rowindex + 1, i].SetStyle(style);
                    }
                    j++;
                    cap2 = col.Caption2;
                }
                // A group still open at the last column is closed here, with j equal to the column
                // count.
                if (appendCap)
                {
                    cells.Merge(rowindex, beginIndex, 1, j - beginIndex, true);
                }
                rowindex += 2;
            }
            else
            {
                for (int i = 0; i < cols.Count; i++)
                {
                    ExportColumn col = cols[i];
                    cells[rowindex, i].PutValue(col.Caption);
                    cells[rowindex, i].SetStyle(style);
                }
                rowindex++;
            }

        }

        private void AppendTotalData(Cells cells, Dictionary<string, ExportColumn> cols, DataTable TotalData, int startrow, int endrow)
        {
            // Only the first row of TotalData is used, and an empty table writes nothing.
            if (TotalData.Rows.Count == 0)
            {
                return;
            }
            // The 合计 label in column 0 is overwritten if that column also has a total.
            cells[endrow, 0].PutValue("合计");
            // k walks dic in the same order as FillSheetData, so each total lands under its own
            // data column. Columns absent from TotalData stay blank.
            int k = 0;


            DataRow totalRow = TotalData.Rows[0];
            foreach (KeyValuePair<string, ExportColumn> item in cols)
            {
                if (TotalData.Columns.Contains(item.Key))
                {
                    Style cellStyle = fbook.CreateStyle();
                    object newkey = ConvertData(totalRow[item.Key], item.Value, cellStyle);
                    cells[endrow, k].PutValue(newkey);
                    cells[endrow, k].SetStyle(cellStyle);
                }
                k++;
            }
        }

        /// <summary>
        /// Maps a column number to letters. For example, 3 gives code 67, which is C. For 28, first
        /// = 1 gives A and second = 28 - 26 + 64 = 66 gives B, so the result is AB.
        /// </summary>
        private string NunberToChar(int number)
        {
            if (number <= 0)
            {
                return "";
            }
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            int i;
            if (1 <= number && number <= 26)
            {
                i = number + 64;
                byte[] byteArr = { (byte)i };
                return asciiEncoding.GetString(byteArr);
            }
            else
            {
                int first = number / 26;
                int firstAscii = first + 64;
                byte[] firstByte = { (byte)firstAscii };
                string firstStr = asciiEncoding.GetString(firstByte);

                int second = number - 26 * first + 64;
                byte[] secondByte = { (byte)second };
                string secondStr = asciiEncoding.GetString(secondByte);

                return firstStr + secondStr;
            }
        }

        private Style GetBorderStyle()
        {
            // Each call returns a new style with thin borders on all four sides, so callers can
            // change alignment and font on their own copy.
            Style style = fbook.CreateStyle();
            style.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;
            style.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
            style.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;
            style.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
            style.Font.Name = "宋体";//文字字体
            return style;
        }

        /// <summary>
        /// 填充数据
        /// </summary>
        /// <param name="indexrow">起始值</param>
        /// <param name="dataindex">起始值</param>
        /// <param name="totleData">取值数量</param>
        private void FillSheetData(Cells cell, DataTable dt, Dictionary<string, ExportColumn> cols, int indexrow, int dataindex, int totleData)
        {
            // Copies source rows dataindex to dataindex + totleData - 1 into sheet rows from
            // indexrow down, one column per dic entry in dic order.
            for (int i = dataindex; i < dataindex + totleData; i++)
            {
                int index = 0;
                foreach (var item in cols)
                {
                    // A new style for each cell, because ConvertData may set a number format on
                    // it.
                    Style cellStyle = fbook.CreateStyle();
                    object newkey = ConvertData(dt.Rows[i][item.Key], item.Value, cellStyle);

                    if (item.Value.ColDataType == "number" || item.Value.ColDataType == "decimal")
                    {
                        // Only number and decimal columns whose format is not a P format get their
                        // own cell style. The others keep the cell default.
                        if (!string.IsNullOrEmpty(item.Value.FormatString) && item.Value.FormatString.ToUpper().First() != 'P')
                        {
                            cell[indexrow, index].PutValue(newkey);
                            cell[indexrow, index].SetStyle(cellStyle);
                        }
                        else
                        {
                            cell[indexrow, index].PutValue(newkey);
                        }
                    }
                    else
                    {
                        cell[indexrow, index].PutValue(newkey);
                    }
                    index++;
                }
                indexrow++;
            }
        }

        private object ConvertData(object data, ExportColumn info, Style style)
        {
            // Cells left unset by GetPrintData hold DBNull rather than null, so they pass this
            // check.
            if (data == null)
            {
                return "";
            }
            // ColDataType is matched here regardless of case; a null ColDataType throws.
            switch (info.ColDataType.ToLower())
            {
                case "number":
                case "decimal":
                    if (!string.IsNullOrEmpty(info.FormatString))
                    {
                        if (info.FormatString.First() == 'f' || info.FormatString.First() == 'F')
                        {
                            // For F2 this gives 2 places and the custom format
                            // "0.0000000000".Substring(0, 4) = "0.00". The value is rounded by
                            // formatting with F2 and parsing the result back to decimal. Counts
                            // above 10 run past the template and Substring throws, and a
                            // non-numeric suffix makes Parse throw.
                            int newDecimalPlaces = Int32.Parse(info.FormatString.Substring(1));
                            style.Number = 1;
                            style.Custom = "0.0000000000".Substring(0, newDecimalPlaces + 2);
                            double d = ZalvoRa.Core.BaseUtil.VarToFloat(data);
                            return ZalvoRa.Core.BaseUtil.VarToDecimal(d.ToString(info.FormatString));
                        }
                        else if (info.FormatString.First() == 'p' || info.FormatString.First() == 'P')
                        {
                            // Replace strips every occurrence of the first letter, so P2 becomes 2
                            // and VarToPercent gets 2. A suffix that does not parse falls through
                            // to the plain decimal conversion.
                            string indexStr = info.FormatString.Replace(info.FormatString.First().ToString(), "");
                            int index = 0;
                            if (Int32.TryParse(indexStr, out index))
                            {
                                return ZalvoRa.Core.BaseUtil.VarToPercent(data, index);
                            }
                        }
                    }
                    return ZalvoRa.Core.BaseUtil.VarToDecimal(data);
                case "date":
                    // An empty value stays empty. With no FormatString, dates use yyyy-MM-dd and
                    // datetimes add the time.
                    return ZalvoRa.Core.BaseUtil.VarToStr(data) == "" ? "" : (string.IsNullOrWhiteSpace(info.FormatString) ? ZalvoRa.Core.BaseUtil.VarToDate(data).ToString("yyyy-MM-dd") : ZalvoRa.Core.BaseUtil.VarToDate(data).ToString(info.FormatString));
                case "datetime":
                    return ZalvoRa.Core.BaseUtil.VarToStr(data) == "" ? "" : (string.IsNullOrWhiteSpace(info.FormatString) ? ZalvoRa.Core.BaseUtil.VarToDate(data).ToString("yyyy-MM-dd HH:mm:ss") : ZalvoRa.Core.BaseUtil.VarToDate(data).ToString(info.FormatString));
                case "bool":
                    // Gives 是 for true and 否 for false.
                    return BaseUtil.VarToBool(data.ToString().Trim()) ? "是" : "否";
                default:
                    return data.ToString().Trim();
            }
        }

        private DataTable GetPrintData(DataTable dt, List<ExportColumn> cols, bool appendIndex)
        {
            // Visible columns are sorted by Index, so an inserted index column with Index -1 comes
            // first.
            cols = cols.Where(a => a.Visible).OrderBy(a => a.Index).ToList();
            DataTable printDt = new DataTable();
            cols.ForEach(a =>
            {
                // Every column is string-typed, so values reach ConvertData as strings.
                DataColumn colTemp = new DataColumn(a.Name, typeof(String));//创建列
                printDt.Columns.Add(colTemp);   //将这一列加到printDt中
            });
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                //利用NewRow()来创建一个新行，下面可以自动把列信息组织起来
                var row = printDt.NewRow();
                cols.ForEach(a =>
                {
                    // Columns missing from the source keep their default DBNull.
                    if (dt.Columns.Contains(a.Name))
                    {
                        row[a.Name] = dt.Rows[j][a.Name];
                    }
                });
                if (appendIndex) {
                    // Gives 1-based row numbers. This needs a visible _index__ column, which
                    // ExcelStream sets up when AppendIndex is on.
                    row["_index__"] = (j + 1).ToString();
                }
                printDt.Rows.Add(row);
            }
            return printDt;
        }

        /// <summary>
        /// 收缩进程工作集
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern int SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);
        public void Dispose()
        {
            // Forces a garbage collection. Passing -1 for both sizes then asks Windows to trim
            // this process's working set.
            GC.Collect();
            SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
        }
    }
}
