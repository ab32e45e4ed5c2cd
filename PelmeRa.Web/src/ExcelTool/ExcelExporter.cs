/*
 * Builds xlsx workbooks in memory with NPOI's streaming SXSSFWorkbook and returns them as a
 * MemoryStream rewound to the start. One overload writes only a caption row. The other turns a
 * DataTable into a full report: it filters and orders the ExportColumn list, projects the table
 * onto those columns as strings through GetPrintData, then writes optional title, export-info,
 * query-condition and header rows, the data rows, and an optional totals row. Numeric values take
 * their format strings from GetFormatString, which can draw on session precision settings.
 * Bordered styles are created once and cached on the exporter, so all cells of a kind share one
 * style object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System.Linq;
using NPOI.XSSF.Streaming;
using ZalvoRa.Core;
using GalvaVio.Web;
using PelmeRa.Web.Models;
using PelmeRa.Model;
using PelmeRa.Bll;

namespace PelmeRa.Web.ExcelTool
{
    /// <summary>
    /// The cached style properties belong to the workbook that first created them. One instance
    /// therefore styles the cells of one workbook.
    /// </summary>
    public class ExcelExporter
    {
        /// <summary>
        /// 获取Excel输出流
        /// </summary>        
        /// <returns></returns>
        public MemoryStream GetExcelStream(List<ExportColumn> cols)
        {
            // Only the caption row is produced here, with no borders, row numbers or column
            // widths.
            IWorkbook book = new SXSSFWorkbook();
            ICellStyle cellStyle = book.CreateCellStyle();
            IFont cellFont = book.CreateFont();
            cellFont.FontName = "宋体";
            cellStyle.SetFont(cellFont);

            //标题
            ISheet sheet1 = book.CreateSheet("第1页");
            // Captions go into row 0 in list order with no Visible filter, so the caller passes
            // the columns already chosen and ordered.
            IRow row1 = sheet1.CreateRow(0);
            for (int i = 0; i < cols.Count; i++)
            {
                string title = cols[i].Caption;
                var cell = row1.CreateCell(i);
                cell.SetCellValue(title);
                // A newly created cell reports the workbook's default style, so this sets the font
                // of that default style, which every unstyled cell shares.
                cell.CellStyle.SetFont(cellFont);
            }
            // NPOI's XSSF writers close the stream they write to. AllowClose is off during Write
            // so the stream can still be flushed, rewound to position 0 and returned. It is turned
            // back on so the caller can close it. Disposing the streaming workbook in between
            // releases its temporary row storage.
            NpoiMemoryStream ms = new NpoiMemoryStream();
            ms.AllowClose = false;
            book.Write(ms);
            ((SXSSFWorkbook)book).Dispose();
            ms.Flush();
            ms.Seek(0, SeekOrigin.Begin);
            ms.AllowClose = true;
            return ms;
        }

        /// <summary>
        /// 获取Excel输出流
        /// </summary>        
        /// <returns></returns>
        public MemoryStream GetExcelStream(DataTable dt, List<ExportColumn> cols, ExcelFormat excelFormat)
        {
            // The streaming workbook flushes rows beyond its in-memory window to temporary
            // storage. This lets one export fill several sheets of up to 1048576 rows each without
            // holding them all in memory.
            IWorkbook book = new SXSSFWorkbook();
            ICellStyle cellStyle = book.CreateCellStyle();
            IFont cellFont = book.CreateFont();
            cellFont.FontName = "宋体";
            cellStyle.SetFont(cellFont);

            //标题
            ISheet sheet = book.CreateSheet("第1页");

            #region "添加序号行"
            // With AppendIndex, a row-number column named _index__ is set up. An existing column
            // captioned 序号 is renamed. Otherwise a new column is added to the caller's own list
            // with Index -1, so the ordering below puts it first.
            if (excelFormat.AppendIndex)
            {
                var col = cols.Find(c => c.Caption == "序号");
                if (col == null)
                {
                    cols.Add(new ExportColumn()
                    {
                        ColDataType = "string",
                        Index = -1,
                        Align = "center",
                        Caption = "序号",
                        Caption2 = "",
                        Name = "_index__",
                        Visible = true
                    });
                }
                else
                {
                    col.Name = "_index__";
                }
            }
            #endregion

            // From here cols is a new filtered and ordered list, so later filtering does not
            // change the caller's list. Columns that share an Index keep their list order, because
            // OrderBy is stable.
            cols = cols.Where(a => a.Visible).OrderBy(a => a.Index).ToList();

            // For the report titled 会员档案, the Balance and PresentBalance columns are dropped
            // unless the system setting Vip_ExportBalance is exactly "1".
            if ((excelFormat.Title == "会员档案"))
            {
                string CanExportBalance = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_ExportBalance", "").Value;
                if (CanExportBalance != "1")
                {
                    cols = cols.Where(a => a.Name != "Balance" && a.Name != "PresentBalance").OrderBy(a => a.Index).ToList();
                }
            }

            // Throws before any row is built when no column is left to export.
            if (cols.Count < 1)
            {
                throw new Exception("无任何需要导出的数据");
            }

            //剔除列外的数据列出来
            dt = GetPrintData(dt, cols, excelFormat.AppendIndex);
            // After GetPrintData, dt has exactly the columns of cols, as strings and in the same
            // order. The data column index i below is therefore also the sheet column index. The
            // dictionary maps names to column settings, and Add throws if two visible columns
            // share a Name.
            Dictionary<string, ExportColumn> dic = new Dictionary<string, ExportColumn>();
            cols.ForEach(a => { dic.Add(a.Name, a); });
            // rIndex is the next row to write on the current sheet. Zero means that sheet's header
            // block has not been written yet.
            int rIndex = 0;
            bool isTitlePrint = false;
            // rowIndex reads values from dt and never resets across sheets. sheetIndex numbers the
            // sheet names, starting from the 第1页 sheet already created.
            int rowIndex = 0, sheetIndex = 1;
            #region "非空则数据"
            if (dt.Rows.Count > 0)
            {
                foreach (var x in dt.Rows)
                {
                    var dr = (DataRow)x;
                    // The sheet row counter, not the data row counter, decides when a sheet
                    // starts: on the first row, and again when the row index reaches 1048576. Each
                    // new sheet repeats the enabled title, export info, query condition and header
                    // rows before its data.
                    if (rIndex == 1048576 || rIndex == 0)//超出单页行数，开始新的页
                    {
                        // The first sheet already exists, so a new sheet is created only on
                        // overflow. The pre-increment names the second sheet 第2页.
                        if (rIndex != 0)
                        {
                            sheet = book.CreateSheet("第" + (++sheetIndex).ToString() + "页");
                        }
                        //追加标题
                        if (excelFormat.AppendTitle)
                        {
                            AppendTitle(sheet, cols, excelFormat.Title, book);
                        }

                        //追加操作员、打印时间
                        if (excelFormat.AppendExportInfo)
                        {
                            AppendExportInfo(sheet, cols, excelFormat.OperName, book);
                        }

                        //追加查询条件
                        if (excelFormat.AppendQueryCondin)
                        {
                            AppendQueryCondin(sheet, cols, "查询条件：" + excelFormat.QueryParamStr, book);
                        }

                        if (excelFormat.AppendDataHead)
                        {
                            AppendSheetDataHead(sheet, cols, book);
                        }
                        // Data starts right under the header rows just written, and those rows
                        // count toward the sheet's row limit.
                        rIndex = sheet.LastRowNum + 1;
                    }

                    //添加数据行
                    IRow rowtemp = sheet.CreateRow(rIndex);
                    // A cell is written only for columns found in the dictionary. Since dt was
                    // built from the same list, that is every column.
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        // Reset for each cell. It ends true only for a numeric value whose text
                        // has no percent sign.
                        isTitlePrint = false;
                        if (dic.Keys.Contains(dt.Columns[i].ColumnName))
                        {
                            ExportColumn col = dic[dt.Columns[i].ColumnName];

                            string dVal = "";
                            // ColDataType is lower-cased, so type names match regardless of case
                            // here. A null ColDataType throws at ToLower.
                            switch (col.ColDataType.ToLower())
                            {
                                case "number":
                                case "decimal":
                                    // Example: with FormatString "2" and no bizType,
                                    // GetFormatString returns "F2", and 1234.5 prints as 1234.50.
                                    // A bizType of price, qty or amt uses the session's precision
                                    // instead.
                                    decimal dcVal = dt.Rows[rowIndex][i].VarToDecimal();
                                    string formatStr = GetFormatString(col.FormatString, col.bizType);
                                    dVal = dcVal.ToString(formatStr);
                                    // A P2 format, or any % in the formatted text, marks a
                                    // percentage. It keeps isTitlePrint false, so the value goes
                                    // through the length check like text.
                                    if (col.FormatString == "P2" || dVal.Contains("%"))
                                    {

                                    }
                                    else
                                    {
                                        isTitlePrint = true;
                                    }
                                    break;
                                case "date":
                                    // An empty value leaves dVal as "", so the cell is written
                                    // blank but still bordered. date defaults to yyyy-MM-dd, while
                                    // datetime below also adds the time.
                                    if (!BaseUtil.IsEmpty(dt.Rows[rowIndex][i]))
                                    {
                                        DateTime tempDate = BaseUtil.VarToDate(dt.Rows[rowIndex][i]);
                                        dVal = (!string.IsNullOrWhiteSpace(col.FormatString) ? tempDate.ToString(col.FormatString) : tempDate.ToString("yyyy-MM-dd"));
                                    }

                                    break;
                                case "datetime":
                                    if (!BaseUtil.IsEmpty(dt.Rows[rowIndex][i]))
                                    {
                                        DateTime tempDate = BaseUtil.VarToDate(dt.Rows[rowIndex][i]);
                                        dVal = (!string.IsNullOrWhiteSpace(col.FormatString) ? tempDate.ToString(col.FormatString) : tempDate.ToString("yyyy-MM-dd HH:mm:ss"));
                                    }

                                    break;
                                case "bool":
                                    // Prints 是 for any value VarToBool reads as true and 否 for
                                    // everything else, empty values included.
                                    dVal = (dt.Rows[rowIndex][i].ToString().Trim().VarToBool() ? "是" : "否");
                                    break;
                                default:
                                    dVal = dt.Rows[rowIndex][i].ToString().Trim();
                                    break;
                            }
                            // The cell index is the DataTable column index, which equals the
                            // column's position in cols.
                            ICell cell = rowtemp.CreateCell(i);
                            // Both branches write a string cell. The only difference is that
                            // numeric, non-percent values skip the truncation step.
                            if (isTitlePrint)
                            {
                                cell.SetCellValue(dVal);//数值型 且 非百分比 则采用默认右对齐的方式
                            }
                            else
                            {
                                //若输出的数据串超出Excel允许的最大长度(32767)
                                if (dVal.Length >= 32767)
                                {
                                    // Cutting to 32760 characters and adding three dots gives
                                    // 32763 characters, which stays below the limit.
                                    dVal = dVal.Substring(0, 32760) + "...";
                                }
                                cell.SetCellValue(dVal);
                            }

                            // The row-number column is centered and every other column is
                            // left-aligned. Each setter reuses its one cached style, so data cells
                            // share a style object instead of adding one per cell. Each call may
                            // also widen the column.
                            if (col.Name == "_index__")
                            {
                                SetCellStyleWithBorder(cell, sheet);
                            }
                            else
                            {
                                SetCellStyleWithBorderLeft(cell, sheet);
                            }
                            // This sets the font on the shared cached style, so all cells using
                            // that style get the same font.
                            cell.CellStyle.SetFont(cellFont);
                        }
                    }
                    // Both counters advance together, and only rIndex is reset by the sheet switch
                    // above.
                    rIndex++;
                    rowIndex++;
                }
            }
            else//单方面只打印标题，不打印数据
            {
                //追加标题
                if (excelFormat.AppendTitle)
                {
                    // With no data rows, the header block is written once, on the first sheet,
                    // using the same flags as a data sheet.
                    AppendTitle(sheet, cols, excelFormat.Title, book);
                }

                //追加操作员、打印时间
                if (excelFormat.AppendExportInfo)
                {
                    AppendExportInfo(sheet, cols, excelFormat.OperName, book);
                }

                //追加查询条件
                if (excelFormat.AppendQueryCondin)
                {
                    AppendQueryCondin(sheet, cols, "查询条件：" + excelFormat.QueryParamStr, book);
                }

                if (excelFormat.AppendDataHead)
                {
                    AppendSheetDataHead(sheet, cols, book);
                }
            }
            #endregion

            #region "添加统计列表"
            // The totals row goes under the last row of the last sheet, because sheet holds the
            // most recently created one.
            if (excelFormat.TotalData != null)
            {
                AppendTotalData(sheet, excelFormat.TotalData, cols, book);
            }
            #endregion

            // Same write, dispose, rewind and re-enable sequence as the header-only overload.
            NpoiMemoryStream ms = new NpoiMemoryStream();
            ms.AllowClose = false;
            book.Write(ms);
            ((SXSSFWorkbook)book).Dispose();
            ms.Flush();
            ms.Seek(0, SeekOrigin.Begin);
            ms.AllowClose = true;
            return ms;
        }

        /// <summary>
        /// 获取有序打印的数据，并维度 附:_index__
        /// </summary>
        public DataTable GetPrintData(DataTable dt, List<ExportColumn> cols, bool appendIndex)
        {
            // Filters cols again, so this method also accepts an unfiltered list. The result has
            // one string column per visible column, ordered by Index.
            cols = cols.Where(a => a.Visible).OrderBy(a => a.Index).ToList();
            DataTable printDt = new DataTable();
            cols.ForEach(a =>
            {
                DataColumn dc = new DataColumn(a.Name, typeof(string));
                printDt.Columns.Add(dc);
            });

            // Each source row becomes one output row. A column that dt lacks stays DBNull in the
            // output.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = printDt.NewRow();
                cols.ForEach(a =>
                {
                    if (dt.Columns.Contains(a.Name))
                    {
                        row[a.Name] = dt.Rows[i][a.Name];
                    }
                });

                // _index__ gets the 1-based position of the row in dt; for example, the third row
                // gets "3". The column must be among the visible cols, because the DataRow indexer
                // throws on an unknown name.
                if (appendIndex)
                {
                    row["_index__"] = (i + 1).ToString();
                }
                printDt.Rows.Add(row);
            }

            return printDt;
        }

        /// <summary>
        /// 追加Excel表格的标题
        /// </summary>
        public void AppendTitle(ISheet sheet, List<ExportColumn> cols, string titleContent, IWorkbook workbook)
        {
            // Only the number of visible columns is used here, to merge the title across the width
            // of the table.
            cols = cols.Where(a => a.Visible).OrderBy(a => a.Index).ToList();

            // The title always takes row 0, which is why GetExcelStream writes it before any other
            // row of a sheet.
            IRow rowTitle = sheet.CreateRow(0);
            rowTitle.CreateCell(0).SetCellValue(titleContent);
            // Height is counted in twentieths of a point, so this first sets 50 pt. The next line
            // then sets 30 pt, which is the height that remains.
            rowTitle.Height = 20 * 50;
            rowTitle.HeightInPoints = 30;
            ICellStyle cellStyle = workbook.CreateCellStyle();
            cellStyle.Alignment = HorizontalAlignment.Center;
            cellStyle.VerticalAlignment = VerticalAlignment.Center;

            IFont cellFont = workbook.CreateFont();
            cellFont.FontHeightInPoints = 20;
            cellFont.Boldweight = (short)FontBoldWeight.Normal;
            cellFont.FontName = "宋体";
            cellStyle.SetFont(cellFont);

            rowTitle.GetCell(0).CellStyle = cellStyle;
            // Example: with five visible columns, cells 0 to 4 of row 0 are merged into one title
            // cell.
            CellRangeAddress titleRegion = new CellRangeAddress(0, 0, 0, cols.Count - 1);
            sheet.AddMergedRegion(titleRegion);
            SetCellStyleWithBorder(titleRegion, sheet);
        }

        /// <summary>
        /// 追加表格的导出人、导出时间
        /// </summary>
        public void AppendExportInfo(ISheet sheet, List<ExportColumn> cols, string operName, IWorkbook workbook)
        {
            cols = cols.Where(a => a.Visible).OrderBy(a => a.Index).ToList();
            // LastRowNum + 1 puts the row right under whatever was written before. Call order thus
            // decides row order: title, export info, query condition, header.
            int rIndex = sheet.LastRowNum + 1;
            IRow row = sheet.CreateRow(rIndex);
            ICellStyle style = workbook.CreateCellStyle();
            IFont font1 = workbook.CreateFont();
            font1.FontName = "宋体";
            style.SetFont(font1);

            ICell cell = row.CreateCell(0);
            // The text holds the current server time and the operator name. A null operName simply
            // ends the text after 操作员:.
            cell.SetCellValue("导出日期:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "; 操作员:" + operName);
            cell.CellStyle = style;
            // Merged over all visible columns so the text spans the table width.
            CellRangeAddress range = new CellRangeAddress(rIndex, rIndex, 0, cols.Count - 1);
            sheet.AddMergedRegion(range);
            SetCellStyleWithBorder(range, sheet);
        }

        /// <summary>
        /// 追加表格的查询条件
        /// </summary>
        public void AppendQueryCondin(ISheet sheet, List<ExportColumn> cols, string content, IWorkbook workbook)
        {
            cols = cols.Where(a => a.Visible).OrderBy(a => a.Index).ToList();
            int rIndex = sheet.LastRowNum + 1;
            IRow row = sheet.CreateRow(rIndex);
            ICell cell = row.CreateCell(0);
            cell.SetCellValue(content);
            IFont font1 = workbook.CreateFont();
            font1.FontName = "宋体";
            // The new cell still has the workbook's default style, so this replaces the font of
            // that shared default style, not of this cell alone.
            cell.CellStyle.SetFont(font1);

            CellRangeAddress range = new CellRangeAddress(rIndex, rIndex, 0, cols.Count - 1);
            sheet.AddMergedRegion(range);
            SetCellStyleWithBorder(range, sheet);
        }

        /// <summary>
        /// Excel数据标题(独立表头)
        /// </summary>
        public void AppendSheetDataHead(ISheet sheet, List<ExportColumn> cols, IWorkbook workbook)
        {
            // Filters again, so captions follow Index order even if the caller passes an unsorted
            // list.
            cols = cols.Where(a => a.Visible).OrderBy(a => a.Index).ToList();
            #region 双行表头构建
            // Any non-blank Caption2 switches to a two-row header. Caption2 groups fill the upper
            // row and each column's Caption fills the lower row.
            if (cols.Where(a => !string.IsNullOrWhiteSpace(a.Caption2)).Count() > 0)
            {
                // Both indexes are computed from the same LastRowNum before either row exists, so
                // the two header rows are adjacent.
                int rIndex = sheet.LastRowNum + 1;
                int rIndex2 = sheet.LastRowNum + 2;
                IRow row = sheet.CreateRow(rIndex);
                IRow row2 = sheet.CreateRow(rIndex2);
                string strTemp = "";
                int intTemp = 0;
                ICellStyle cellStyle = workbook.CreateCellStyle();
                // Heights are in twentieths of a point, giving 15 pt for each header row.
                row.Height = 20 * 15;
                row2.Height = 20 * 15;

                cellStyle.Alignment = HorizontalAlignment.Center;
                cellStyle.VerticalAlignment = VerticalAlignment.Center;
                cellStyle.BorderTop = BorderStyle.Thin;
                cellStyle.BorderBottom = BorderStyle.Thin;
                cellStyle.BorderLeft = BorderStyle.Thin;
                cellStyle.BorderRight = BorderStyle.Thin;
                IFont cellFont = workbook.CreateFont();
                cellFont.FontHeightInPoints = 10; //设置字体大小
                cellFont.Boldweight = 300;
                cellFont.FontName = "宋体";
                cellStyle.SetFont(cellFont);

                // Example: Caption2 values "", A, A, B, "" give column 0 merged down both rows, A
                // merged over columns 1–2, B over column 3, and column 4 merged down. Columns 1–3
                // show their Caption in the lower row.
                for (int i = 0; i < cols.Count; i++)
                {
                    // strTemp holds the Caption2 of the group being collected and intTemp its
                    // first column. A blank strTemp means no group is open.
                    if (string.IsNullOrWhiteSpace(strTemp))
                    {
                        strTemp = cols[i].Caption2;
                        intTemp = i;
                    }
                    // A change of Caption2 closes the open group. Its caption goes into the
                    // group's first cell, blank bordered cells fill the rest, and the range is
                    // merged. A new group then opens at i, even if its Caption2 is blank.
                    if (strTemp != cols[i].Caption2 && !string.IsNullOrWhiteSpace(strTemp))
                    {
                        ICell cell1 = row.CreateCell(intTemp);
                        cell1.SetCellValue(strTemp);
                        cell1.CellStyle = cellStyle;
                        for (int j = intTemp; j < i - 1; j++)//解决Excel打开后出现格式修复错误
                        {
                            ICell cell1_ = row.CreateCell(j + 1);
                            cell1_.SetCellValue("");
                            cell1_.CellStyle = cellStyle;
                        }
                        CellRangeAddress range = new CellRangeAddress(rIndex, rIndex, intTemp, i - 1);
                        sheet.AddMergedRegion(range);
                        strTemp = cols[i].Caption2;
                        intTemp = i;
                    }
                    else if (i == cols.Count - 1 && !string.IsNullOrWhiteSpace(strTemp) && strTemp == cols[i].Caption2)
                    {
                        ICell cell2 = row.CreateCell(intTemp);
                        cell2.SetCellValue(cols[i].Caption2);
                        cell2.CellStyle = cellStyle;
                        if (i > intTemp)
                        {
                            ICell cell2_ = row.CreateCell(i);
                            cell2_.SetCellValue("");
                            cell2_.CellStyle = cellStyle;
                        }
                        CellRangeAddress range2 = new CellRangeAddress(rIndex, rIndex, intTemp, i);
                        sheet.AddMergedRegion(range2);
                        strTemp = cols[i].Caption2;
                        intTemp = i;
                    }
                    // A column without Caption2 shows its Caption in the upper row, and that cell
                    // is merged down over both rows.
                    if (string.IsNullOrWhiteSpace(cols[i].Caption2))
                    {
                        ICell cell2 = row.CreateCell(i);
                        cell2.SetCellValue(cols[i].Caption);
                        cell2.CellStyle = cellStyle;
                        ICell cell3 = row2.CreateCell(i);
                        cell3.SetCellValue("");
                        cell3.CellStyle = cellStyle;
                        CellRangeAddress range2 = new CellRangeAddress(rIndex, rIndex2, i, i);
                        sheet.AddMergedRegion(range2);
                    }
                    else
                    {
                        // Columns inside a group show their own Caption in the lower row.
                        ICell cell2 = row2.CreateCell(i);
                        cell2.SetCellValue(cols[i].Caption);
                        cell2.CellStyle = cellStyle;
                    }
                }
            }
            #endregion
            else
            {
                int rIndex = sheet.LastRowNum + 1;
                IRow row = sheet.CreateRow(rIndex);
                ICellStyle cellStyle = workbook.CreateCellStyle();
                // The single header row is 18 pt high with a bold font. Unlike the two-row form,
                // each caption widens its column through ReSizeColumnWidth.
                row.Height = 20 * 18;
                cellStyle.Alignment = HorizontalAlignment.Center;
                cellStyle.VerticalAlignment = VerticalAlignment.Center;
                cellStyle.BorderTop = BorderStyle.Thin;
                cellStyle.BorderBottom = BorderStyle.Thin;
                cellStyle.BorderLeft = BorderStyle.Thin;
                cellStyle.BorderRight = BorderStyle.Thin;
                IFont cellFont = workbook.CreateFont();
                cellFont.FontHeightInPoints = 10; //设置字体大小
                cellFont.Boldweight = (short)FontBoldWeight.Bold;
                cellFont.FontName = "宋体";
                cellStyle.SetFont(cellFont);

                for (int i = 0; i < cols.Count; i++)
                {
                    ICell cell = row.CreateCell(i);
                    cell.SetCellValue(cols[i].Caption);
                    cell.CellStyle = cellStyle;
                    ReSizeColumnWidth(cell, sheet);
                }
            }
        }

        /// <summary>
        /// 打印追加数据行
        /// </summary>
        public void AppendPrintData(ISheet sheet, DataTable dt, Dictionary<string, ExportColumn> dic, bool appendIndex)
        {
            // Writes the rows of dt below the current last row, like the data loop in
            // GetExcelStream. Differences: a case-sensitive type switch, a date-and-time default
            // for date, only "1" read as true, and no truncation or percent handling.
            int rIndex = sheet.LastRowNum + 1;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                IRow rowtemp = sheet.CreateRow(i + rIndex);
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (dic.Keys.Contains(dt.Columns[j].ColumnName))
                    {
                        ExportColumn col = dic[dt.Columns[j].ColumnName];

                        string dVal = "";
                        switch (col.ColDataType)
                        {
                            case "number":
                            case "decimal":
                                decimal dcVal = dt.Rows[i][j].VarToDecimal();
                                string formatStr = GetFormatString(col.FormatString, col.bizType);
                                dVal = dcVal.ToString(formatStr);
                                break;
                            case "date":
                                DateTime tempDate = BaseUtil.VarToDate(dt.Rows[i][j]);
                                dVal = (!string.IsNullOrWhiteSpace(col.FormatString) ? tempDate.ToString(col.FormatString) : tempDate.ToString("yyyy-MM-dd HH:mm:ss"));
                                break;
                            case "bool":
                                dVal = (dt.Rows[i][j].ToString().Trim() == "1" ? "是" : "否");
                                break;
                            default:
                                dVal = dt.Rows[i][j].ToString().Trim();
                                break;
                        }
                        ICell cell = rowtemp.CreateCell(j);
                        cell.SetCellValue(dVal);
                        if (col.Name == "_index__")
                        {
                            SetCellStyleWithBorder(cell, sheet);
                        }
                        else
                        {
                            SetCellStyleWithBorderLeft(cell, sheet);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 统计列表
        /// </summary>
        public void AppendTotalData(ISheet sheet, DataTable totalDt, List<ExportColumn> cols, IWorkbook workbook)
        {
            // An empty totals table adds nothing. Otherwise only its first row is read.
            if (totalDt.Rows.Count < 1)
            {
                return;
            }
            ICellStyle style = workbook.CreateCellStyle();
            IFont font1 = workbook.CreateFont();
            font1.FontName = "宋体";
            style.SetFont(font1);

            cols = cols.Where(a => a.Visible).OrderBy(a => a.Index).ToList();
            Dictionary<string, ExportColumn> dic = new Dictionary<string, ExportColumn>();
            cols.ForEach(a => { dic.Add(a.Name, a); });

            //追加数据行
            IRow rowtemp = sheet.CreateRow(sheet.LastRowNum + 1);
            // The totals row sits directly under the last written row. Once the row-number column
            // has received the 合计 label, a later column whose totals value is also 合计 is blanked,
            // so the label is not repeated.
            bool alreadyTotal = false;
            for (int i = 0; i < cols.Count; i++)
            {
                // The row-number column holds the label instead of a value and is centered like
                // the index cells above it.
                if (cols[i].Name == "_index__")
                {
                    ICell cell = rowtemp.CreateCell(i);
                    cell.SetCellValue("合计");
                    alreadyTotal = true;
                    SetCellStyleWithBorder(cell, sheet);
                    cell.CellStyle.SetFont(font1);
                    continue;
                }
                ICell cell1 = rowtemp.CreateCell(i);
                string dVal = "";
                // Only columns with an AggrMode and a matching totals column get a value. Every
                // other column still gets an empty bordered cell, so the borders run across the
                // whole row.
                if (cols[i].AggrMode != null && totalDt.Columns.Contains(cols[i].Name))
                {
                    string totalData = totalDt.Rows[0][cols[i].Name].ToString();
                    if (alreadyTotal && totalData == "合计")
                    {
                        totalData = "";
                    }
                    // Type names match case-sensitively here. date falls to the default text
                    // branch, and only datetime is parsed and formatted.
                    switch (cols[i].ColDataType)
                    {
                        case "number":
                        case "decimal":
                            decimal dcVal = totalData.VarToDecimal();
                            string formatStr = GetFormatString(cols[i].FormatString, cols[i].bizType);
                            dVal = dcVal.ToString(formatStr);
                            break;
                        case "datetime":
                            if (!BaseUtil.IsEmpty(totalData))
                            {
                                DateTime tempDate = BaseUtil.VarToDate(totalData);
                                dVal = (!string.IsNullOrWhiteSpace(cols[i].FormatString) ? tempDate.ToString(cols[i].FormatString) : tempDate.ToString("yyyy-MM-dd HH:mm:ss"));
                            }
                            break;
                        case "bool":
                            dVal = (totalData.ToString().Trim() == "1" ? "是" : "否");
                            break;
                        default:
                            dVal = totalData.ToString().Trim();
                            break;
                    }
                }
                cell1.SetCellValue(dVal);
                SetCellStyleWithBorderLeft(cell1, sheet);
                cell1.CellStyle.SetFont(font1);
            }
        }

        /// <summary>
        /// 获取查询参数字符串
        /// </summary>
        public string GetQueryParamString(List<ReportCondiItem> paramList)
        {
            // Example: ParamDesc Store with DefaultValue S1 adds "Store:S1; ". Parameters with a
            // blank DefaultValue are skipped, and an empty list yields an empty string.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            paramList.ForEach(a =>
            {
                if (!string.IsNullOrWhiteSpace(a.DefaultValue))
                {
                    sb.AppendFormat("{0}:{1}; ", a.ParamDesc, a.DefaultValue);
                }
            });
            return sb.ToString();
        }

        /// <summary>
        /// 设置带边框的样式
        /// </summary>
        /// <param name="region"></param>
        /// <param name="sheet"></param>
        public void SetCellStyleWithBorder(CellRangeAddress region, ISheet sheet)
        {
        }

        /// <summary>
        /// Centered bordered style, created on first use from the workbook of the sheet passed in
        /// and then shared by every cell it is given to.
        /// </summary>
        public ICellStyle StyleWithBorder { get; set; }


        /// <summary>
        /// 设置带边框的样式
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="sheet"></param>
        public void SetCellStyleWithBorder(ICell cell, ISheet sheet)
        {
            // Created only when the property is null. Assigning null forces a new style from the
            // next sheet's workbook.
            if (StyleWithBorder == null)
            {
                StyleWithBorder = sheet.Workbook.CreateCellStyle();
            }
            var style = StyleWithBorder;
            style.BorderTop = BorderStyle.Thin; //上边线
            style.BorderBottom = BorderStyle.Thin; //底边线
            style.BorderLeft = BorderStyle.Thin; //左边线
            style.BorderRight = BorderStyle.Thin; //右边线
            style.VerticalAlignment = VerticalAlignment.Center;
            style.Alignment = HorizontalAlignment.Center;
            cell.CellStyle = style;
            ReSizeColumnWidth(cell, sheet);
        }

        /// <summary>
        /// Left-aligned bordered style, cached and shared the same way as StyleWithBorder.
        /// </summary>
        public ICellStyle StyleWithBorderLeft { get; set; }


        /// <summary>        
        /// 设置左对齐带边框的样式
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="sheet"></param>
        public void SetCellStyleWithBorderLeft(ICell cell, ISheet sheet)
        {
            if (StyleWithBorderLeft == null)
            {
                StyleWithBorderLeft = sheet.Workbook.CreateCellStyle();
            }
            // Border and alignment are reapplied on every call with the same values, so cells
            // styled earlier keep their look.
            var style = StyleWithBorderLeft;
            style.BorderTop = BorderStyle.Thin; //上边线
            style.BorderBottom = BorderStyle.Thin; //底边线
            style.BorderLeft = BorderStyle.Thin; //左边线
            style.BorderRight = BorderStyle.Thin; //右边线
            style.VerticalAlignment = VerticalAlignment.Center;
            style.Alignment = HorizontalAlignment.Left;
            cell.CellStyle = style;
            ReSizeColumnWidth(cell, sheet);
        }

        /// <summary>
        /// Cached like the bordered styles, but SetCellStyleMiddleCenter sets alignment only, with
        /// no borders.
        /// </summary>
        public ICellStyle StyleMiddleCenter { get; set; }

        /// <summary>        
        /// 设置水平垂直居中
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="sheet"></param>
        public void SetCellStyleMiddleCenter(ICell cell, ISheet sheet)
        {
            if (StyleMiddleCenter == null)
            {
                StyleMiddleCenter = sheet.Workbook.CreateCellStyle();
            }
            var cellStyle = StyleMiddleCenter;
            cellStyle.VerticalAlignment = VerticalAlignment.Center;
            cellStyle.Alignment = HorizontalAlignment.Center;
            cell.CellStyle = cellStyle;
        }

        /// <summary>
        /// 将单元格的宽度设置为单元格相应内容的完整宽度
        /// </summary>
        public void ReSizeColumnWidth(ICell cell, ISheet sheet)
        {
            string cellValue = string.Empty;

            // The value is turned into text only to measure it. Types other than Boolean and
            // Numeric are read through StringCellValue.
            switch (cell.CellType)
            {
                case CellType.Boolean:
                    cellValue = cell.BooleanCellValue.ToString();
                    break;
                case CellType.Numeric:
                    cellValue = cell.NumericCellValue.ToString();
                    break;
                case CellType.String:
                    cellValue = cell.StringCellValue.ToString();
                    break;
                default:
                    cellValue = cell.StringCellValue.ToString();
                    break;
            }
            // Widths are in 1/256 of a character: the byte length under Encoding.Default plus two
            // characters of padding. Example: "12345" is 5 bytes, giving (5+2)*256 = 1792. The cap
            // of 30*1024 = 30720 equals 120 characters.
            int columnWidth = (Encoding.Default.GetBytes(cellValue).Length + 2) * 256;
            if (columnWidth > 30 * 1024)
            {
                columnWidth = 30 * 1024;
                // WrapText is set on the cell's current style. When called from the border
                // setters, that is the shared cached style, so wrapping then applies to every cell
                // using it.
                cell.CellStyle.WrapText = true;
            }

            //比较当前列宽与当前单元格的宽度的大小，如果当前列宽小于当前单元格的宽度，则设置当前列（列号cell.ColumnIndex）的宽度为当前单元格的宽度。
            if (sheet.GetColumnWidth(cell.ColumnIndex) < columnWidth)
            {
                // Columns only grow: a narrower later cell never shrinks a width set by a wider
                // earlier one.
                sheet.SetColumnWidth(cell.ColumnIndex, columnWidth);
            }
        }

        /// <summary>
        /// 将一个实体类的列表转换成一个DataTable
        /// </summary>
        /// <typeparam name="T">实体类对象</typeparam>
        /// <param name="entityList">实体类的列表</param>
        /// <returns>转换后的DataTable对象</returns>
        public DataTable EntityToDataTable<T>(IList<T> entityList)
        {
            // The table is named after T and gets one column per public property, in the order
            // GetProperties returns them.
            DataTable entityTable = new DataTable(typeof(T).Name);

            foreach (System.Reflection.PropertyInfo propInfo in typeof(T).GetProperties())
            {
                // Exact bool and DateTime properties become string columns so they can hold 是/否
                // and date text. Nullable types use their underlying type, because DataColumn does
                // not accept Nullable<T>.
                if (propInfo.PropertyType == typeof(bool) || propInfo.PropertyType == typeof(DateTime))
                {
                    entityTable.Columns.Add(new DataColumn(propInfo.Name, typeof(string)));
                }
                else
                {
                    entityTable.Columns.Add(new DataColumn(propInfo.Name, Nullable.GetUnderlyingType(propInfo.PropertyType) ?? propInfo.PropertyType));
                }
            }
            foreach (T entity in entityList)
            {
                DataRow dr = entityTable.NewRow();
                foreach (System.Reflection.PropertyInfo propInfo in typeof(T).GetProperties())
                {
                    if (propInfo.PropertyType == typeof(bool))
                    {
                        dr[propInfo.Name] = Convert.ToBoolean(propInfo.GetValue(entity, null)) ? "是" : "否";
                    }
                    else if (propInfo.PropertyType == typeof(DateTime))
                    {
                        string tip = "";
                        // A DateTime whose ToString() text equals "0001-1-1 0:00:00" is stored as
                        // empty. Any other value stores its ToString() text, which follows the
                        // current culture.
                        if (propInfo.GetValue(entity, null).ToString() != "0001-1-1 0:00:00")
                        {
                            tip = propInfo.GetValue(entity, null).ToString();
                        }
                        dr[propInfo.Name] = tip;
                    }
                    else
                    {
                        // Null property values are stored as DBNull.Value.
                        dr[propInfo.Name] = propInfo.GetValue(entity, null) ?? DBNull.Value;
                    }
                }
                entityTable.Rows.Add(dr);
            }
            return entityTable;
        }

        /// <summary>
        /// 将Json对象转换成DataTable
        /// </summary>
        /// <param name="entityList"></param>
        /// <returns></returns>
        public DataTable EntityToDataTable(dynamic entityList)
        {
            // Expects a Newtonsoft JObject, and any other value fails the cast. Builds one string
            // column per property and a single row holding each value converted through VarToStr.
            DataTable jsonTable = new DataTable();

            foreach (var Prop in ((Newtonsoft.Json.Linq.JObject)entityList))
            {
                jsonTable.Columns.Add(new DataColumn(Prop.Key, typeof(string)));
            }

            DataRow dr = jsonTable.NewRow();
            foreach (var Prop in ((Newtonsoft.Json.Linq.JObject)entityList))
            {
                dr[Prop.Key] = BaseUtil.VarToStr(Prop.Value);
            }
            jsonTable.Rows.Add(dr);

            return jsonTable;
        }

        /// <summary>
        /// 获取数值类型的输出格式
        /// </summary>
        /// <param name="FormatString"></param>
        /// <returns></returns>
        public string GetFormatString(string FormatString, string bizType)
        {
            // Example: bizType "qty" with a session quantity precision of 3 gives "F3". No bizType
            // with FormatString "4" gives "F4". A non-integer FormatString such as "P2" is
            // returned unchanged, and null stays null, which decimal.ToString treats as the
            // general format.
            string result = FormatString;
            if (bizType == "price")
            {
                result = "F" + Sess.User.SystemPricePrecision.ToString();
            }
            else if (bizType == "qty")
            {
                result = "F" + Sess.User.SystemQuantityPrecision.ToString();
            }
            else if (bizType == "amt")
            {
                result = "F" + Sess.User.SystemAmountPrecision.ToString();
            }
            else
            {
                int tempValue = 0;
                // An integer FormatString is read as a count of decimal places for the fixed-point
                // format.
                if (int.TryParse(FormatString, out tempValue))
                {
                    result = "F" + result;
                }
            }
            return result;
        }

    }
}
