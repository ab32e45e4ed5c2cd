/*
 * Two groups of tests check Excel files against the project's Excel tools, reading every file back
 * with NPOI. ExcelExportTests writes a small table through ExcelExporter2 into a memory stream and
 * reopens it as an XSSFWorkbook. There it checks the title, export info, two-level header, merged
 * cells, number format, totals row and paging over several sheets. ImportTemplateTests builds an
 * .xls file in the temp folder with HSSFWorkbook and reads it back into a DataTable whose first
 * row gives the column names. That table is then passed to an import tool's column, blank-cell and
 * length checks.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using PelmeRa.Web.ExcelTool;
using PelmeRa.Web.Import;
using PelmeRa.Web.Models;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebExcelPosApiJobsTests
{
    /// <summary>ExcelExporter2 (025) writing through the Aspose.Cells stand-in, read back as a file.</summary>
    public class ExcelExportTests
    {
        /// <summary>
        /// Row i holds code "A"+i, amount 3.14159·i and quantity i; row 2, for example, is A2,
        /// 6.28318, 2.
        /// </summary>
        private static DataTable Rows(int count)
        {
            var dt = new DataTable();
            dt.Columns.Add("Code");
            dt.Columns.Add("Amt", typeof(decimal));
            dt.Columns.Add("Qty", typeof(decimal));
            for (int i = 1; i <= count; i++)
            {
                dt.Rows.Add("A" + i, 3.14159m * i, i);
            }
            return dt;
        }

        /// <summary>
        /// Amt and Qty share Caption2 "销售", which becomes one merged upper header over both; Code
        /// has an empty Caption2, so its caption spans both header rows. Only Amt carries the F2
        /// format.
        /// </summary>
        private static List<ExportColumn> Cols()
        {
            return new List<ExportColumn>
            {
                new ExportColumn { Name = "Code", Caption = "编码", Caption2 = "", ColDataType = "string", Index = 0, Visible = true },
                new ExportColumn { Name = "Amt", Caption = "金额", Caption2 = "销售", ColDataType = "decimal", FormatString = "F2", Index = 1, Visible = true },
                new ExportColumn { Name = "Qty", Caption = "数量", Caption2 = "销售", ColDataType = "decimal", Index = 2, Visible = true },
            };
        }

        /// <summary>
        /// ToArray copies the written bytes whatever the stream's position, so the workbook reads
        /// them from the start.
        /// </summary>
        private static IWorkbook Export(DataTable dt, ExcelFormat format, bool paged, long singleRows)
        {
            var ms = new MemoryStream();
            using (var exporter = new ExcelExporter2())
            {
                exporter.ExcelStream(dt, Cols(), format, paged, singleRows);
                exporter.GetStream(ms);
            }
            return new XSSFWorkbook(new MemoryStream(ms.ToArray()));
        }

        [Fact]
        public void ExportWritesTitleTwoLevelHeaderRowsAndTotals()
        {
            var totals = new DataTable();
            totals.Columns.Add("Amt", typeof(decimal));
            totals.Rows.Add(9.5m);
            // Expected layout: title in row 0, export date in row 1, no query-condition row,
            // headers in rows 2 and 3, data in rows 4 and 5, totals in row 6.
            IWorkbook book = Export(Rows(2), new ExcelFormat { Title = "销售", OperName = "boss", AppendQueryCondin = false, TotalData = totals }, false, 65535);

            ISheet sheet = book.GetSheetAt(0);
            Assert.Equal("销售", sheet.SheetName);
            Assert.Equal("销售", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.StartsWith("导出日期:", sheet.GetRow(1).GetCell(0).StringCellValue);
            // Header rows 2-3: 编码 spans both rows, 销售 spans 金额 and 数量.
            Assert.Equal("编码", sheet.GetRow(2).GetCell(0).StringCellValue);
            Assert.Equal("销售", sheet.GetRow(2).GetCell(1).StringCellValue);
            Assert.Equal("数量", sheet.GetRow(3).GetCell(2).StringCellValue);
            var merged = Enumerable.Range(0, sheet.NumMergedRegions).Select(i => sheet.GetMergedRegion(i).FormatAsString()).ToList();
            Assert.Contains("B3:C3", merged);
            Assert.Contains("A3:A4", merged);
            // Data from row 4; F2 rounds to two places and sets the format.
            Assert.Equal("A2", sheet.GetRow(5).GetCell(0).StringCellValue);
            // 3.14159·2 = 6.28318, which F2 rounds to 6.28.
            Assert.Equal(6.28, sheet.GetRow(5).GetCell(1).NumericCellValue);
            Assert.Equal("0.00", sheet.GetRow(5).GetCell(1).CellStyle.GetDataFormatString());
            Assert.Equal(2, sheet.GetRow(5).GetCell(2).NumericCellValue);
            // The totals row follows the last data row; its Amt comes from the totals table. A
            // cell with no total still gets the thin bottom border.
            Assert.Equal(9.5, sheet.GetRow(6).GetCell(1).NumericCellValue);
            Assert.Equal(BorderStyle.Thin, sheet.GetRow(6).GetCell(2).CellStyle.BorderBottom);
        }

        [Fact]
        public void ImportTemplateExportWritesTheCaptionsThroughTheStreamingWorkbook()
        {
            // The import template export takes only the column list and writes the captions in
            // index order across the first row.
            MemoryStream ms = new ExcelExporter().GetExcelStream(Cols());

            IRow head = new XSSFWorkbook(ms).GetSheetAt(0).GetRow(0);
            Assert.Equal(new[] { "编码", "金额", "数量" }, head.Cells.Select(c => c.StringCellValue));
        }

        [Fact]
        public void PagedExportSplitsRowsOverSheetsEachWithItsHeader()
        {
            // Two header rows per sheet, so 3 rows per sheet at SingleRows 5: 7 rows make 3 sheets.
            IWorkbook book = Export(Rows(7), new ExcelFormat { Title = "T", AppendTitle = false, AppendExportInfo = false, AppendQueryCondin = false }, true, 5);

            // Sheet names count pages from 0, appending the page number to the title.
            Assert.Equal(new[] { "T(第0页)", "T(第1页)", "T(第2页)" }, new[] { book.GetSheetName(0), book.GetSheetName(1), book.GetSheetName(2) });
            ISheet last = book.GetSheetAt(2);
            Assert.Equal("编码", last.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("A7", last.GetRow(2).GetCell(0).StringCellValue);
            // LastRowNum 2 on the last sheet: two header rows, then the single remaining data row,
            // A7.
            Assert.Equal(2, last.LastRowNum);
        }
    }

    /// <summary>An .xls file made here, read into a table and handed to an import template's checks.</summary>
    public class ImportTemplateTests
    {
        private static string MakeXls(string[] header, params string[][] rows)
        {
            var book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            // r starts at -1 so the header goes to row 0 and data row r to row r+1.
            for (int r = -1; r < rows.Length; r++)
            {
                string[] values = r < 0 ? header : rows[r];
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < values.Length; c++)
                {
                    // A null value creates no cell, which Read later leaves as DBNull.
                    if (values[c] != null) row.CreateCell(c).SetCellValue(values[c]);
                }
            }
            string path = Path.Combine(Path.GetTempPath(), "g14_import_" + System.Guid.NewGuid().ToString("N") + ".xls");
            using (var fs = File.Create(path)) book.Write(fs);
            return path;
        }

        /// <summary>First row as column names; an absent cell reads as DBNull, as a sheet import gives it.</summary>
        private static DataTable Read(string path)
        {
            IWorkbook book;
            using (var fs = File.OpenRead(path)) book = WorkbookFactory.Create(fs);
            ISheet sheet = book.GetSheetAt(0);
            var dt = new DataTable();
            IRow head = sheet.GetRow(0);
            // LastCellNum is one past the last cell index, so the loop covers every header cell.
            for (int c = 0; c < head.LastCellNum; c++) dt.Columns.Add(head.GetCell(c).StringCellValue);
            for (int r = 1; r <= sheet.LastRowNum; r++)
            {
                DataRow dr = dt.NewRow();
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    ICell cell = sheet.GetRow(r).GetCell(c);
                    // Absent cells are skipped and stay DBNull; present ones are stored as their
                    // text.
                    if (cell != null) dr[c] = cell.ToString();
                }
                dt.Rows.Add(dr);
            }
            // The file is deleted once read, so each MakeXls path is used exactly once.
            File.Delete(path);
            return dt;
        }

        [Fact]
        public void BranchImportChecksColumnsBlankRequiredCellsAndFillsTheMnemonic()
        {
            var tool = new ImportToolBranch();
            // The second row has no branch name and an empty area, to trip the required-cell
            // check.
            DataTable dt = Read(MakeXls(new[] { "机构编码", "机构名称", "属性", "机构区域编码", "助记码", "营业面积" },
                new[] { "001", "总部门店", "总部", "01", null, "120.50" },
                new[] { "002", null, "门店", "01", null, "" }));

            Assert.Equal("", tool.ValidateNeedColumn(dt, true));
            Assert.Equal("", tool.ValidateAllColumn(dt));
            // Only 机构名称 is blank among required cells, so the message names that column alone.
            Assert.Equal("机构名称为必填项，不允许为空；", tool.ValidateNeedColumnNull(dt));

            // With the bad row removed, the length check is expected to pass, fill the empty
            // mnemonic as ZBMD and shorten the area 120.50 to 120.5.
            dt.Rows.RemoveAt(1);
            var info = new ImportToolInfo();
            Assert.Equal("", tool.ValidateColumnLength(dt, info));
            Assert.Equal(0, info.ErrorCount);
            Assert.Equal("ZBMD", dt.Rows[0]["助记码"]);
            Assert.Equal("120.5", dt.Rows[0]["营业面积"]);
        }

        [Fact]
        public void ImportNamesMissingAndExtraColumns()
        {
            var tool = new ImportToolItemBrand();
            DataTable dt = Read(MakeXls(new[] { "商品品牌编码", "备注" }, new[] { "B1", "x" }));

            // The missing required column is returned by name, and the extra column 备注 is reported
            // by ValidateAllColumn.
            Assert.Equal("商品品牌名称", tool.ValidateNeedColumn(dt, true));
            Assert.Equal("用户导入的模板中，多了列：备注请重新下载模板。", tool.ValidateAllColumn(dt));
            Assert.Equal("用户导入的模板中，缺少必填项列：商品品牌名称,请下载最新模板。",
                ImportValidator.ValidateNeedColumnInfo(new List<string> { "商品品牌编码", "商品品牌名称" }, dt, "ItemBrand"));
        }
    }
}
