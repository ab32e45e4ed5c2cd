/*
 * Builds XLS workbooks with NPOI, chiefly a promotion sheet that holds two tables one above the
 * other. GetExcelStreamPromotion writes, top to bottom, a merged title, an export-info row, the
 * query conditions, and then a caption row, a header row and data rows for each table. Each Append
 * method after the title starts at sheet.LastRowNum + 1, so the call order sets the layout. Cell
 * styles are created once per exporter and cached in the three Style properties, so every cell
 * formatted by one instance shares them. The finished workbook comes back as a stream rewound to
 * the start.
 */
using NPOI.HSSF.UserModel;
using Aspose.Cells;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using GalvaVio.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Data;
using ZalvoRa.Core;
using System.IO;
using System.Web.UI;
using NPOI.SS.Formula.Functions;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.ExcelTool
{
    public class PromotionExcelExporter
    {
        /// <summary>
        /// Builds a string-typed copy of dt with only the visible cols, in ascending Index order; a
        /// col that dt lacks stays empty in every row. With appendIndex set, the row position from
        /// 0 is written to column _index__, so the visible cols must include one by that name,
        /// because this method adds no such column.
        /// </summary>
        public DataTable GetPrintData(DataTable dt, List<ExportColumn> cols, bool appendIndex)
        {
            cols = cols.Where(a => a.Visible == true).OrderBy(a => a.Index).ToList();
            var printDt = new DataTable();
            cols.ForEach(a => { DataColumn dc = new DataColumn(a.Name, typeof(System.String)); printDt.Columns.Add(dc); });
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var row = printDt.NewRow();
                cols.ForEach(a =>
                {
                    if (dt.Columns.Contains(a.Name))
                    {
                        row[a.Name] = dt.Rows[i][a.Name];
                    }
                });
                if (appendIndex)
                {
                    row["_index__"] = i.ToString();
                }
                printDt.Rows.Add(row);
            }
            return printDt;
        }
        /// <summary>
        /// 写标题
        /// </summary>
        /// <param name="sheet">要写入标题的sheet</param>
        /// <param name="titleContent">标题内容，需要单行</param>
        public void AppendTitle(ISheet sheet, int colsCount, string titleContent)
        {
            // The title always goes into row 0 and replaces any row there, so it is written first;
            // e.g. colsCount 5 merges A1:E1, and colsCount must be at least 1.
            var titleCell = sheet.CreateRow(0).CreateCell(0);
            titleCell.SetCellValue(titleContent);
            SetCellStyleMiddleCenter(titleCell, sheet);
            var region = new CellRangeAddress(0, 0, 0, colsCount - 1);
            sheet.AddMergedRegion(region);//写入表对象
            SetCellStyleWithBorder(region, sheet); //合并格加边框
        }
        /// <summary>
        /// 写导出日期
        /// </summary>
        /// <param name="sheet">要写入标题的sheet</param>
        /// <param name="colsCount">总共有几列</param>
        /// <param name="operName">操作员姓名</param>
        public void AppendExportInfo(ISheet sheet, int colsCount, string operName = "")
        {
            var exportInfoRowindex = sheet.LastRowNum + 1; //每次都在最后一行加一个新行
            var exportInfoCellb = sheet.CreateRow(exportInfoRowindex).CreateCell(0);
            // The time is the server's local clock in yyyy-MM-dd HH:mm:ss; an empty operName
            // leaves only the label after the date.
            exportInfoCellb.SetCellValue("导出日期:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "; 操作员:" + operName);
            var exportInfoRegion = new CellRangeAddress(exportInfoRowindex, exportInfoRowindex, 0, colsCount - 1);
            sheet.AddMergedRegion(exportInfoRegion);//写入表对象
            SetCellStyleWithBorder(exportInfoRegion, sheet); //合并格加边框            
        }
        /// <summary>
        /// 写入查询条件sheet
        /// </summary>
        /// <param name="sheet">要写入标题的sheet</param>
        /// <param name="colsCount">总共有几列</param>
        /// <param name="conditions">查询条件条件,JArray</param>
        public void AppendQueryCondin(ISheet sheet, int colsCount, JArray conditions)
        {
            // conditions holds objects with label and value fields and must not be null, because
            // its Count is read before any check.
            var queryCondinRowindex = sheet.LastRowNum + 1;
            var rows = Math.Ceiling((double)conditions.Count / 3); //每行3 组
            var p = 0;
            for (var i = 0; i <= rows; i++)
            {
                var row = sheet.CreateRow(queryCondinRowindex);
                // Each condition takes two adjacent cells, label then value, three pairs per row
                // in columns A to F; p moves on only after a value, so a pair never splits across
                // rows. Example: 7 conditions fill A-F on two rows and A-B on a third.
                for (var j = 0; j < 6; j++)
                {
                    if (p >= conditions.Count)
                        break;
                    if (j % 2 == 0)  //偶数是每组的标题
                    {
                        var cell1 = row.CreateCell(j);
                        cell1.SetCellValue(conditions[p]["label"].VarToStr() + "：");
                        SetCellStyleWithBorder(cell1, sheet);
                        cell1.CellStyle.Alignment = HorizontalAlignment.Right;
                    }
                    else
                    {
                        var cell1 = row.CreateCell(j);
                        cell1.SetCellValue(conditions[p++]["value"].VarToStr());
                        SetCellStyleWithBorder(cell1, sheet);
                        cell1.CellStyle.Alignment = HorizontalAlignment.Left;
                    }
                }
                queryCondinRowindex++;
            }
        }
        /// <summary>
        /// Writes a caption row merged across cols.Count columns, then one header row from each
        /// column's title field; cols must not be empty, since the merge ends at cols.Count - 1.
        /// </summary>
        public void AppendSheetDataHead(ISheet sheet, JArray cols, string tip)
        {
            //显示大标题
            var startRow = sheet.LastRowNum + 1;
            var tipCell = sheet.CreateRow(startRow).CreateCell(0);
            tipCell.SetCellValue(tip);
            var region = new CellRangeAddress(startRow, startRow, 0, cols.Count - 1);
            sheet.AddMergedRegion(region);//写入表对象
            SetCellStyleWithBorder(tipCell, sheet); //合并格加边框
            //显示表格头
            var startRow2 = sheet.LastRowNum + 1;
            var headRow = sheet.CreateRow(startRow2);
            for (var i = 0; i < cols.Count; i++)
            {
                var cell = headRow.CreateCell(i);
                cell.SetCellValue(cols[i]["title"].VarToStr());
                SetCellStyleWithBorder(cell, sheet);
            }
        }

        /// <summary>
        /// Writes dt below the last used row, one sheet row per element and one cell per entry of
        /// cols, in cols order. The text is the element's field named by that column's key,
        /// trimmed; a column with no key gives a blank bordered cell, and every value is written as
        /// a string.
        /// </summary>
        public void AppendPrintData(ISheet sheet, JArray dt, JArray cols, bool appendIndex)
        {
            var dic = new Dictionary<string, ExportColumn>();
            var dataStartRowIndex = sheet.LastRowNum + 1; //数据起始行号
            for (var i = 0; i < dt.Count; i++)
            {
                var dataRow = sheet.CreateRow(i + dataStartRowIndex);
                for (var j = 0; j < cols.Count; j++)
                {
                    var content = "";
                    if (cols[j]["key"] != null)
                    {
                        var key = (cols[j]["key"]).VarToStr();
                        content = (dt[i][key]).VarToStr().Trim();
                    }
                    var dataRowCell = dataRow.CreateCell(j);
                    dataRowCell.SetCellValue(content);
                    SetCellStyleWithBorder(dataRowCell, sheet);
                }
            }
        }
        /// <summary>
        /// 写入数据合计行
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="totalDt"></param>
        /// <param name="cols"></param>
        public void AppendTotalData(ISheet sheet, DataTable totalDt, List<ExportColumn> cols)
        {
            if (totalDt.Rows.Count < 1)  //没有查询到合计数据
            {
                return;
            }
            // Uses the same filter and order as GetPrintData, so each total sits under its column;
            // visible names must be unique, or Dictionary.Add throws.
            cols = cols.Where(a => a.Visible == true).OrderBy(a => a.Index).ToList();
            var dic = new Dictionary<string, ExportColumn>();
            cols.ForEach(a => dic.Add(a.Name, a));
            // Only the first row of totalDt is read, and the totals take one new row below the
            // data.
            var totalRow = sheet.CreateRow(sheet.LastRowNum + 1);
            for (int i = 0; i < cols.Count; i++)
            {
                // The _index__ column gets the label 合计 (total) in place of a value.
                if (cols[i].Name == "_index__")
                {
                    var cell = totalRow.CreateCell(i);
                    cell.SetCellValue("合计");
                    SetCellStyleWithBorder(cell, sheet);
                    continue;
                }
                var cell2 = totalRow.CreateCell(i);
                var content = "";
                if (cols[i].AggrMode != null && totalDt.Columns.Contains(cols[i].Name)) //如果需要合计,并且合计数据表中包含该列，则获取其内容
                {
                    var totalValue = totalDt.Rows[0][cols[i].Name].ToString(); // 总计结果
                    // Formatting follows ColDataType: a decimal 12.5 with FormatString "0.00"
                    // gives "12.50"; a datetime with no FormatString uses yyyy-MM-dd HH:mm:ss; a
                    // bool shows 是 (yes) only when the text is "1", else 否 (no); any other type
                    // shows its trimmed text.
                    switch (cols[i].ColDataType)
                    {
                        case "decimal":
                            var val = totalValue.VarToDecimal();
                            content = val.ToString(cols[i].FormatString);
                            break;
                        case "datetime":
                            var val2 = totalValue.VarToDate();
                            content = string.IsNullOrWhiteSpace(cols[i].FormatString) ? val2.ToString("yyyy-MM-dd HH:mm:ss") : val2.ToString(cols[i].FormatString);
                            break;
                        case "bool":
                            content = ((totalValue.ToString().Trim() == "1") ? "是" : "否");
                            break;
                        default:
                            content = totalValue.ToString().Trim();
                            break;
                    }
                }
                // A column with no AggrMode, or one missing from totalDt, still gets an empty
                // bordered cell, which keeps the row aligned.
                cell2.SetCellValue(content);
                SetCellStyleWithBorderLeft(cell2, sheet);
            }
        }
        /// <summary>
        /// Joins each parameter whose DefaultValue is not blank as "ParamDesc:DefaultValue; ", e.g.
        /// "Store:01; Type:A; " with a trailing separator; the result is empty when none is set.
        /// </summary>
        public string GetQueryParamString(List<ReportCondiItem> paramList)
        {
            var sb = new StringBuilder();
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
        /// Sets border style 1 on all four edges of a merged region through RegionUtil, which
        /// covers a multi-cell range that one cell's style cannot.
        /// </summary>
        public void SetCellStyleWithBorder(CellRangeAddress region, ISheet sheet)
        {
            RegionUtil.SetBorderBottom(1, region, sheet, sheet.Workbook);
            RegionUtil.SetBorderLeft(1, region, sheet, sheet.Workbook);
            RegionUtil.SetBorderRight(1, region, sheet, sheet.Workbook);
            RegionUtil.SetBorderTop(1, region, sheet, sheet.Workbook);
        }
        public ICellStyle StyleWithBorder { get; set; }
        /// <summary>
        /// Every cell passed here shares the one cached style, and its properties are set again on
        /// each call, so a later change through any such cell's CellStyle shows on all of them. The
        /// style is created from the workbook of the first call and kept for the exporter's
        /// lifetime.
        /// </summary>
        public void SetCellStyleWithBorder(ICell cell, ISheet sheet)
        {
            if (StyleWithBorder == null)//这个部分代码如果不加判断，创建N个cell会创建N个workbook内部的style
            {
                StyleWithBorder = sheet.Workbook.CreateCellStyle();
            }
            ICellStyle style = StyleWithBorder;
            style.BorderTop = BorderStyle.Thin;
            style.BorderBottom = BorderStyle.Thin;
            style.BorderLeft = BorderStyle.Thin;
            style.BorderRight = BorderStyle.Thin;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.Alignment = HorizontalAlignment.Center;
            cell.CellStyle = style;
            ReSizeColumnWidth(cell, sheet);
        }
        public ICellStyle StyleWithBorderLeft { get; set; }
        /// <summary>
        /// Works like SetCellStyleWithBorder but uses its own cached left-aligned style; the totals
        /// row uses it.
        /// </summary>
        public void SetCellStyleWithBorderLeft(ICell cell, ISheet sheet)
        {
            if (StyleWithBorderLeft == null)//这个部分代码如果不加判断，创建N个cell会创建N个workbook内部的style
            {
                StyleWithBorderLeft = sheet.Workbook.CreateCellStyle();
            }
            ICellStyle style = StyleWithBorderLeft;
            style.BorderTop = BorderStyle.Thin;
            style.BorderBottom = BorderStyle.Thin;
            style.BorderLeft = BorderStyle.Thin;
            style.BorderRight = BorderStyle.Thin;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.Alignment = HorizontalAlignment.Left;
            cell.CellStyle = style;
            ReSizeColumnWidth(cell, sheet);
        }
        public ICellStyle StyleMiddleCenter { get; set; }
        /// <summary>
        /// Centres the cell both ways through a third cached style, with no borders and no column
        /// resizing; the title cell uses it.
        /// </summary>
        public void SetCellStyleMiddleCenter(ICell cell, ISheet sheet)
        {
            if (StyleMiddleCenter == null)
            {
                StyleMiddleCenter = sheet.Workbook.CreateCellStyle();
            }
            ICellStyle style = StyleMiddleCenter;
            style.VerticalAlignment = VerticalAlignment.Center;
            style.Alignment = HorizontalAlignment.Center;
            cell.CellStyle = style;
        }
        /// <summary>
        /// 刷新指定单元格的宽度
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="sheet"></param>
        public void ReSizeColumnWidth(ICell cell, ISheet sheet)
        {
            // Width is in 1/256 of a character: the byte count plus two, times 256.
            // Encoding.Default is the system code page, so a character that takes two bytes there
            // counts double; e.g. 10 bytes give (10 + 2) * 256 = 3072.
            int width = (System.Text.Encoding.Default.GetBytes(cell.ToString()).Length + 2) * 256;  //计算出单元格内容的宽度
            if (width > 30 * 1024) //限制最宽为120个字符
            {
                width = 30 * 1024;
                cell.CellStyle.WrapText = true; //字符内容超过120个字符，设置为可以换行
            }
            // Columns only grow: a wider cell written earlier keeps the column at its width.
            var sheetHasWidth2 = sheet.GetColumnWidth(cell.ColumnIndex);
            if (sheetHasWidth2 < width)  //如果sheet中对应列的宽度比较小，则设置为width值
            {
                sheet.SetColumnWidth(cell.ColumnIndex, width);
            }
        }
        /// <summary>
        /// 将集合类转换成DataTable
        /// </summary>
        /// <typeparam name="T">集合项类型</typeparam>
        /// <param name="entityList">集合</param>
        /// <returns>数据集(表)</returns>
        public System.Data.DataTable EntityToDataTable<T>(IList<T> entityList)
        {
            System.Data.DataTable dt = new System.Data.DataTable(typeof(T).Name);
            foreach (PropertyInfo info in typeof(T).GetProperties())
            {
                // bool and DateTime become string columns so they can hold 是/否 and date text;
                // other nullable types use their underlying type, since a DataColumn cannot be
                // typed as Nullable<T>. bool? and DateTime? miss these checks and get bool and
                // DateTime columns.
                if (info.PropertyType == typeof(bool) || info.PropertyType == typeof(DateTime))
                {
                    dt.Columns.Add(new DataColumn(info.Name, typeof(String)));
                }
                else
                {
                    dt.Columns.Add(new DataColumn(info.Name, Nullable.GetUnderlyingType(info.PropertyType) ?? info.PropertyType));
                }
            }
            foreach (T ent in entityList)
            {
                //增加
                System.Data.DataRow row = dt.NewRow();
                //循环列
                foreach (PropertyInfo info in typeof(T).GetProperties())
                {
                    if (info.PropertyType == typeof(bool))
                    {
                        row[info.Name] = Convert.ToBoolean(info.GetValue(ent, null)) ? "是" : "否";
                    }
                    else if (info.PropertyType == typeof(DateTime))
                    {
                        string strDate = "";
                        // A date whose text is "0001-1-1 0:00:00", the DateTime default in that
                        // format, is left as an empty string.
                        if (info.GetValue(ent, null).ToString() != "0001-1-1 0:00:00")
                        {
                            strDate = info.GetValue(ent, null).ToString();
                        }
                        row[info.Name] = strDate;
                    }
                    else
                    {
                        // Nulls are stored as DBNull.Value, which a DataRow uses for missing
                        // values.
                        row[info.Name] = info.GetValue(ent, null) ?? DBNull.Value;
                    }
                }
                dt.Rows.Add(row);
            }
            return dt;
        }
        /// <summary>
        /// 供促销单使用， 打印两个表
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="columns1"></param>
        /// <param name="dt2"></param>
        /// <param name="columns2"></param>
        /// <param name="funcName"></param>
        /// <returns></returns>
        public System.IO.MemoryStream GetExcelStreamPromotion(JArray dt1, JArray columns1, JArray dt2, JArray columns2,
            string funcName, JArray conditions)
        {
            var book = new HSSFWorkbook();
            var sheet = book.CreateSheet("Sheet1");

            #region 写入文档标题
            if (columns1 == null)
            {
                throw new Exception("无任何需要导出的数据");
            }
            // The sheet width is the larger column count, e.g. 8 and 5 give 8, so the title and
            // export-info merges span both tables; it is held at 1 or more because those merges
            // end at count - 1.
            var gridColumnCount = (columns2 == null || columns1.Count > columns2.Count) ? columns1.Count : columns2.Count; //表格列总数
            gridColumnCount = gridColumnCount < 1 ? 1 : gridColumnCount; //起码有1列
            AppendTitle(sheet, gridColumnCount, funcName); //写入标题
            // The operator name is the current session user's name.
            AppendExportInfo(sheet, gridColumnCount, Sess.User.Name); //写入导出时间行
            AppendQueryCondin(sheet, gridColumnCount, conditions);  //写入查询条件行
            #endregion
            #region 写入列表格头和数据
            if (columns1 != null && columns1.Count > 0)
            {
                AppendSheetDataHead(sheet, columns1, "");    //写入表格头
            }
            // Header and data are each skipped when their array is null or empty; each table's
            // caption and header merge across that table's own column count, not the sheet width.
            if (dt1 != null && dt1.Count > 0)
            {
                AppendPrintData(sheet, dt1, columns1, true);   //写入数据
            }
            if (columns2 != null && columns2.Count > 0)
            {
                // The second table starts right below the first table's last data row, under the
                // caption 促销商品 (promotion items).
                AppendSheetDataHead(sheet, columns2, "促销商品");    //写入表格头
            }
            if (dt2 != null && dt2.Count > 0)
            {
                AppendPrintData(sheet, dt2, columns2, true);   //写入数据
            }
            #endregion
            // The workbook is written into memory and Position is reset to 0, so the caller reads
            // it from the start.
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            book.Write(ms);
            ms.Flush();
            ms.Position = 0;
            return ms;
        }
    }
}
