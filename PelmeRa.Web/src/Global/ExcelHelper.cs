using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;

namespace PelmeRa.Web.Global
{
    /// <summary>
    /// 导入文件读取: turns the first sheet of an uploaded .xls/.xlsx into one string per row, the
    /// cells joined by splitChar (a splitChar inside a cell becomes substituteChar). The first row
    /// holds the template's captions and is skipped; blank rows are skipped.
    /// (Written for the import pages, which call it; it had no source here.)
    /// </summary>
    public static class ExcelHelper
    {
        public static List<string> ReadExcelFileAsStringList(Stream stream, char splitChar, char substituteChar)
        {
            List<string> result = new List<string>();
            IWorkbook workbook = WorkbookFactory.Create(stream);
            ISheet sheet = workbook.GetSheetAt(0);
            DataFormatter formatter = new DataFormatter();
            IFormulaEvaluator evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null || row.LastCellNum <= 0)
                    continue;
                List<string> cells = new List<string>();
                for (int c = 0; c < row.LastCellNum; c++)
                {
                    ICell cell = row.GetCell(c);
                    string cellText = cell == null ? "" : formatter.FormatCellValue(cell, evaluator).Trim();
                    cells.Add(cellText.Replace(splitChar, substituteChar));
                }
                while (cells.Count > 0 && cells[cells.Count - 1] == "")
                    cells.RemoveAt(cells.Count - 1);
                if (cells.Count == 0)
                    continue;
                result.Add(string.Join(splitChar.ToString(), cells));
            }
            return result;
        }

        /// <summary>
        /// 配送分货单导入: rows of item, branch code and quantity, read as any other import file.
        /// </summary>
        public static List<string> ReadDeliveryExcelFileAsStringList(Stream stream, char splitChar, char substituteChar)
        {
            return ReadExcelFileAsStringList(stream, splitChar, substituteChar);
        }
    }
}
