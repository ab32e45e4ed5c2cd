/*
 * Builds report grids and exports DataTables in several formats: as HTML or text strings,
 * tab-separated or DBF files, and spreadsheet workbooks whose header rows come from template
 * sheets read through OLE DB. GenReportGrid makes sure the stored report setup rows exist,
 * overlays each user's saved grid column settings on them, and turns each row into a typed grid
 * column. The zip helpers pack a directory tree into memory and unpack an archive, skipping
 * entries whose directory resolves outside the target folder. The barcode helpers compute a check
 * digit and split a weighed-item code into item code, weight and price using stored settings.
 * dlZipDir and its recursive helper share the strBaseDir field, and the file writers resolve paths
 * through HttpContext.Current.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using Aspose.Cells;
using ICSharpCode.SharpZipLib.Zip;
using GalvaVio.Web;
using GalvaVio.Web.Report;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using LogConfig;
using Newtonsoft.Json;
using Process = System.Diagnostics.Process;
using Workbook = Aspose.Cells.Workbook;
using System.Collections;

#endregion

namespace PelmeRa.Web
{
    /// <summary>
    ///   公共函数
    /// </summary>
    public class CommonUtil
    {
        /// <summary>
        /// Win32 GetWindowThreadProcessId returns the id of the thread that created the window and
        /// writes the id of the owning process into ID.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowThreadProcessId(IntPtr hwnd, out int ID);

        /// <summary>
        /// Makes sure the setup rows for reportId are initialised, then reloads and sorts them. If
        /// pageClassName is given, it overlays the saved column settings for the page, user and
        /// search type. Each row then becomes a text, date, datetime, number or checkbox column on
        /// a scratch CGridView, and the grid's visible columns are returned.
        /// actualPriceMappedPriceType is passed to the adapter, which can hide a column even when
        /// the user setting shows it.
        /// </summary>
        public static List<CGridViewColumn> GenReportGrid(string reportId, string pageClassName, ActualPriceMappedPriceType actualPriceMappedPriceType = ActualPriceMappedPriceType.无, int customReportId = 0, string userId = null, string searchType = null, params bool[] isAllColumns)
        {
            
            // The grid only serves as a builder; its columns are the result, and the grid itself
            // is discarded.
            var grid = new CGridView();

            // A nonzero customReportId takes the custom-initialisation path and skips the
            // duplicate check and the payment-column cleanup. reportId still chooses which setup
            // rows are read afterwards.
            if (customReportId != 0)
            {
                DataBiz<ReportBiz>.Proxy.ReportCustomInit(customReportId);
            }
            else
            {
                // The filter selects the stored setup rows of this report, matched on SysReportId.
                var parm = new EntityParams { SqlFilter = " a.SysReportId = '" + reportId + "' " };
                var repeatList = EntityBiz<ReportSetupBiz, SysReportSetup>.Proxy.ListByParams(parm);

                // Keeps each row whose ColumnCode already occurs at an earlier index, so only the
                // repeats remain. For example, codes A, B, A, A give the last two A rows, and a
                // list without repeats becomes empty.
                repeatList = repeatList.Where((x, i) => repeatList.FindIndex(z => z.ColumnCode == x.ColumnCode) != i).ToList();
                // Initialisation runs again when the report has never been initialised or when any
                // column code is stored more than once.
                if (!EntityBiz<SysReportBiz, SysReport>.Proxy.IsExistReportInit(reportId) || repeatList.Count > 0)
                {
                    DataBiz<ReportBiz>.Proxy.ReportInit(reportId);
                }
                //删除报表中存储的付款方式的冗余数据
                if (reportId == "Rm_Query_CashierDaysum" || reportId == "Rm_Query_CashierSum")
                {
                    // Collects a comma-separated list of quoted column codes, which is passed to
                    // the delete call below.
                    StringBuilder columnCode = new StringBuilder();
                    // The returned set holds two tables that are compared by Id. Rows of table 1
                    // whose Id also appears in table 0 are removed, so only the Ids missing from
                    // table 0 remain.
                    var dsPay = EntityBiz<ReportSetupBiz, SysReportSetup>.Proxy.GetPayAndPayment();
                    DataTable dtPay = dsPay.Tables[0];
                    DataTable dtPayment = dsPay.Tables[1];
                    foreach (DataRow row in dtPay.Rows)//从付款方式表中删除数据库表中有的付款方式(已有的)
                    {
                        // Only the first match is removed, so an Id repeated in table 1 leaves its
                        // later copies among the leftovers. Removing rows here does not disturb
                        // the loop, because the loop walks table 0.
                        DataRow[] payment = dtPayment.Select("Id='" + row["Id"] + "'");
                        if (payment.Count() > 0)
                        {
                            dtPayment.Rows.Remove(payment[0]);
                        }
                    }
                    // Every leftover payment Id stands for a set of per-payment report columns
                    // that must be deleted from the setup.
                    foreach (DataRow newpayment in dtPayment.Rows)//遍历剩余的付款方式，从报表设置表中删除数据库表中没有的付款方式
                    {
                        // Each leftover Id yields five codes. For example, Id "03 " gives
                        // 'Retail03RMB', 'Vip03RMB', 'Convenience03RMB', 'RetailVip03RMB' and
                        // 'Evtatix03F'; TrimEnd drops the padding of a fixed-width Id.
                        columnCode.Append("'Retail" + BaseUtil.VarToStr(newpayment["Id"]).TrimEnd() + "RMB',");
                        columnCode.Append("'Vip" + BaseUtil.VarToStr(newpayment["Id"]).TrimEnd() + "RMB',");
                        columnCode.Append("'Convenience" + BaseUtil.VarToStr(newpayment["Id"]).TrimEnd() + "RMB',");
                        columnCode.Append("'RetailVip" + BaseUtil.VarToStr(newpayment["Id"]).TrimEnd() + "RMB',");
                        columnCode.Append("'Evtatix" + BaseUtil.VarToStr(newpayment["Id"]).TrimEnd() + "F',");
                    }
                    // The trailing comma is trimmed before the list is handed to the delete call.
                    EntityBiz<ReportSetupBiz, SysReportSetup>.Proxy.DeleteSysReportSetpByParams(reportId, columnCode.ToString().TrimEnd(','));
                }
            }

            // The rows are read again after any initialisation or deletion above, so the grid
            // reflects those changes.
            EntityParams parm1 = new EntityParams { SqlFilter = " a.SysReportId = '" + reportId + "' " };
            var reportSetupList = EntityBiz<ReportSetupBiz, SysReportSetup>.Proxy.ListByParams(parm1);
            // Orders rows by SortNo ascending. List.Sort is not stable, so rows with equal SortNo
            // may come out in any order.
            reportSetupList.Sort((first, second) => Comparer<double>.Default.Compare(first.SortNo, second.SortNo));

            if (!string.IsNullOrEmpty(pageClassName))
            {
                // The saved column settings are chosen by page class, user and search type.
                var settingAndUserList = GridColumnSettingBiz.Proxy.ListBySqlParams(pageClassName, userId,searchType);
                
                foreach (var columnSetting in settingAndUserList)
                {
                    // Settings are matched to setup rows by column code, ignoring case under the
                    // current culture. Settings with no matching row are ignored.
                    var reportSetup = reportSetupList.FirstOrDefault(t => t.ColumnCode.Equals(columnSetting.ColName, StringComparison.CurrentCultureIgnoreCase));
                    if (reportSetup != null)
                    {
                        // A null title becomes "", so ColumnHeader is never set to null from a
                        // user setting.
                        columnSetting.Title = columnSetting.Title ?? "";
                        reportSetup.Width = Convert.ToString(columnSetting.Width);
                        // A column is shown or printed only when both the user's flag and the
                        // adapter's visibility check for this price type allow it.
                        reportSetup.DisplayFlag = columnSetting.IsVisible && WebSoftGlobal.Adapter.GetPropVisible(columnSetting.ColName, actualPriceMappedPriceType);
                        reportSetup.PrintFlag = columnSetting.IsPrintable && WebSoftGlobal.Adapter.GetPropVisible(columnSetting.ColName, actualPriceMappedPriceType);
                        // DisplayIndex replaces SortNo, so the re-sort below applies the user's
                        // column order.
                        reportSetup.SortNo = columnSetting.DisplayIndex;
                        reportSetup.ColumnHeader = columnSetting.Title;
                        reportSetup.IsFrozen = columnSetting.IsFrozen;
                    }
                }
            }
            // OrderBy is stable, so rows that tie on SortNo keep the order they had after the
            // first sort.
            reportSetupList = reportSetupList.OrderBy(t => t.SortNo).ToList();
            foreach (SysReportSetup reportSetup in reportSetupList)
            {
                // Width is stored with a unit, for example "120px", which becomes "120" before
                // conversion.
                string strWidth = reportSetup.Width.Replace("px", "");
                CGridViewColumn gridColumn = null;
                // DbType is compared in lower case. A type not listed here produces no column, and
                // that setup row is skipped.
                switch (reportSetup.DbType.ToLower())
                {
                    case "string":
                        gridColumn = grid.AddTextColumn(reportSetup.ColumnCode, BaseUtil.VarToInt(strWidth)).SetColDataType("string");
                        break;
                    case "date":
                        // Date and datetime columns take their width through SetWidth, while the
                        // other column kinds take it as a constructor argument.
                        gridColumn = grid.AddDateColumn(reportSetup.ColumnCode).SetWidth(BaseUtil.VarToInt(strWidth)).SetColDataType("date");
                        break;
                    case "datetime":
                        gridColumn = grid.AddDateTimeColumn(reportSetup.ColumnCode).SetWidth(BaseUtil.VarToInt(strWidth)).SetColDataType("datetime");
                        break;
                    case "decimal":
                        // Decimal and int32 rows both become number columns that carry the row's
                        // Color. Only the data type tag differs.
                        gridColumn = grid.AddNumColumn(reportSetup.ColumnCode, BaseUtil.VarToInt(strWidth), reportSetup.Color).SetColDataType("decimal");
                        break;
                    case "bool":
                        gridColumn = grid.AddCheckBoxColumn(reportSetup.ColumnCode, BaseUtil.VarToInt(strWidth)).SetColDataType("bool");
                        break;
                    case "int32":
                        gridColumn = grid.AddNumColumn(reportSetup.ColumnCode, BaseUtil.VarToInt(strWidth), reportSetup.Color).SetColDataType("int32");
                        break;
                }
                if (gridColumn != null)
                {
                    gridColumn.Visible = reportSetup.DisplayFlag;
                    gridColumn.Printable = reportSetup.PrintFlag;
                    // The print width goes through int.Parse, so a width that is not a plain
                    // integer once "px" is removed raises FormatException here. The display width
                    // above goes through VarToInt instead.
                    gridColumn.SetPrintWidth(int.Parse(reportSetup.Width.Replace("px", "")));
                    // The second caption line is set only when one is stored.
                    if (!string.IsNullOrEmpty(reportSetup.ColumnHeaderCap2))
                    {
                        gridColumn.Cap2(reportSetup.ColumnHeaderCap2);
                    }
                    gridColumn.Cap(reportSetup.ColumnHeader);
                    gridColumn.Index = reportSetup.SortNo;
                    // Columns flagged as group columns get GroupBy(false).
                    if (reportSetup.GroupcolumnFlag)
                    {
                        gridColumn.GroupBy(false);
                    }
                    // AggregateFunc is compared case-insensitively. "sum" makes the footer a sum,
                    // and "custom" with footer text shows that fixed text. Any other value leaves
                    // the footer unset.
                    if (BaseUtil.VarToStr(reportSetup.AggregateFunc).ToLower() == "sum")
                    {
                        gridColumn.AggrMode = "sum";
                    }
                    else if (BaseUtil.VarToStr(reportSetup.AggregateFunc).ToLower() == "custom" && BaseUtil.VarToStr(reportSetup.FooterText) != "")
                    {
                        gridColumn.FooterText = reportSetup.FooterText;
                    }
                    // A display format is applied only when FormatString is not empty.
                    if (BaseUtil.VarToStr(reportSetup.FormatString) != "")
                    {
                        gridColumn.Format(reportSetup.FormatString);
                    }
                    gridColumn.IsFrozen = reportSetup.IsFrozen;
                }
            }

            grid.OpenFooter(false);
            // The result is the grid's VisibleColumns, not every column added above.
            return grid.VisibleColumns;
        }

        /// <summary>
        /// 专为金蝶导入导出而设置 
        /// </summary>
        public static List<PelmeRa.Model.VersionTypeModel> GetOnLineVersionType()
        {

            // Fetches a JSON version list with a synchronous GET to a fixed endpoint. It returns
            // the data list when IsOk is set. An empty body, a response that is not ok, or any
            // exception (logged asynchronously) all give null, so callers must handle null.
            try
            {
                //URL是具体的url返回是一个json字符串  
                string url = " https://retail.shop.example/api/Mall/VersionInfo/GetVersionList";
                // GetUrl returns "" for a successful status other than OK. Error statuses reach
                // the catch below as exceptions.
                var jsonStr = GetUrl(url);
                if (string.IsNullOrEmpty(jsonStr))
                {
                    return null;
                }
                PelmeRa.Model.OnLineVersionTypeModel _model = JsonConvert.DeserializeObject<PelmeRa.Model.OnLineVersionTypeModel>(jsonStr);
                return _model.IsOk ? _model.data : null;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                return null;
            }

        }


        /// <summary>
        /// Sends a synchronous GET and reads the body as UTF-8 only when the status is 200 OK; any
        /// other successful status returns "". HttpWebRequest raises WebException for error
        /// statuses, and that exception reaches the caller.
        /// </summary>
        public static string GetUrl(string url)
        {
            string _html = String.Empty;

            try
            {
                HttpWebRequest myWebRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                myWebRequest.Method = "GET";
                using (HttpWebResponse myWebResponse = (HttpWebResponse)myWebRequest.GetResponse())
                {
                    if (myWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream stream = myWebResponse.GetResponseStream())
                        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            _html = reader.ReadToEnd();
                        }
                    }
                    return _html;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }



        /// <summary>
        ///   ApkUtil中获取固定列的值
        /// </summary>
        /// <returns> 返回固定列数组 </returns>
        public static string[] GetFixedColumnNames()
        {
            // Builds a new array on each call, so a caller may change its copy without affecting
            // other callers.
            return "error,rowflag,no,delete,序号,multiselect".Split(',');
        }

        /// <summary>
        ///   解密Stream
        /// </summary>
        /// <returns> 解密后的StreamReader </returns>
        public static StreamReader DecryStream(Stream fileStream)
        {
            // DES takes an 8-byte key and an 8-byte IV, so this string must be exactly 8 ASCII
            // characters; the same bytes serve as both key and IV. The returned reader wraps a
            // CryptoStream over fileStream and decodes with the system ANSI code page. Disposing
            // the reader closes the whole chain.
            string keyValue = "CHANGEME";
            DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();
            desCrypto.Key = Encoding.ASCII.GetBytes(keyValue);
            desCrypto.IV = Encoding.ASCII.GetBytes(keyValue);
            ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
            CryptoStream cryStream = new CryptoStream(fileStream, desDecrypt, CryptoStreamMode.Read);
            return new StreamReader(cryStream, Encoding.Default);
        }


        /// <summary>
        ///   将datatable写入dbf文件并返回字符串 -以tab键分割列
        /// </summary>
        /// <param name="fileType">
        ///   扩展名
        /// </param>
        /// <param name="fileName">
        ///   文件名
        /// </param>
        /// <param name="dt">
        ///   要写入的datatalbe
        /// </param>
        /// <param name="txtExportTitle"> 是否导出列标题 </param>
        /// <returns> 返回写入的文件路径 </returns>
        public string ExportFileByDataTable(string fileType, string fileName, DataTable dt, bool txtExportTitle = true)
        {
            // Builds the export as an in-memory string and returns that content, not a file path.
            // ".xls" becomes an HTML table. ".txt" with "VoucherFile" in the name becomes quoted
            // comma-separated text and returns early. Other ".txt" and ".dbf" requests become
            // tab-separated text. Any other extension returns "".
            fileType = fileType.ToLower();
            StringBuilder strHtml = new StringBuilder();
            if (fileType == ".xls")
            {
                strHtml.Append("<meta http-equiv=\"content-type\" content=\"application/ms-excel; charset=GB2312\"/>");
                strHtml.Append(
                    "<table cellSpacing='0' cellPadding='0' border='1'>");
                strHtml.Append("<tr>");
                // The header row uses the column names, and each cell is written with its value's
                // ToString form.
                int columnCount = dt.Columns.Count;
                for (int j = 0; j < columnCount; j++)
                {
                    strHtml.AppendFormat("<td>{0}</td>", dt.Columns[j].ColumnName);
                }
                strHtml.Append("</tr>");

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    strHtml.Append("<tr>");
                    for (int j = 0; j < columnCount; j++)
                    {
                        // A value that starts with "0" gets the mso-number-format text style, so
                        // the spreadsheet keeps it as text. For example, "00123" stays "00123"
                        // instead of becoming 123.
                        if ((dt.Rows[i][j]).ToString().StartsWith("0"))
                        {
                            strHtml.AppendFormat(
                                "<td style=\"mso-number-format:'\\@';\">{0}</td>", dt.Rows[i][j]);
                        }
                        else
                        {
                            strHtml.AppendFormat("<td>{0}</td>", dt.Rows[i][j]);
                        }
                    }
                    strHtml.Append("</tr>");
                }
                strHtml.Append("</table>");
            }

            // Voucher text output: every non-empty value is wrapped in double quotes, and fields
            // are joined by commas with CRLF line ends.
            if (fileType == ".txt" && fileName.Contains("VoucherFile"))
            {
                // The header row is optional. Its trailing comma is removed before the line break.
                if (txtExportTitle)
                {
                    foreach (DataColumn dc in dt.Columns)
                    {
                        strHtml.Append("\"" + dc.ColumnName + "\"");
                        strHtml.Append(",");
                    }
                    strHtml.Remove(strHtml.Length - 1, 1);
                    strHtml.Append("\r\n");
                }

                var columnCount = dt.Columns.Count;
                string value = string.Empty;
                foreach (DataRow row in dt.Rows)
                {
                    for (int j = 0; j < columnCount; j++)
                    {
                        // Values are trimmed, and empty values stay unquoted. For example, "a",
                        // empty and "b" become "a",,"b".
                        value = row[j].ToString().Trim();
                        if (value != "")
                        {
                            value = "\"" + value + "\"";
                        }

                        strHtml.Append(value);
                        strHtml.Append(",");
                    }

                    strHtml.Remove(strHtml.Length - 1, 1);
                    strHtml.Append("\r\n");
                }

                // This check always passes inside this branch, so voucher text never falls through
                // to the tab-separated branch below.
                if (fileName.Contains("VoucherFile"))
                {
                    return strHtml.ToString();
                }
            }
            //写txt文件
            if (fileType == ".txt")
            {
                // Tab-separated layout: every field is followed by a tab and every line ends with
                // "\t\n", the header line included.
                int columnCount;
                foreach (DataColumn dc in dt.Columns)
                {
                    strHtml.Append(dc.ColumnName);
                    strHtml.Append("\t");
                }
                strHtml.Append("\t\n");
                {
                    columnCount = dt.Columns.Count;
                    {
                        string value = string.Empty;
                        foreach (DataRow row in dt.Rows)
                        {
                            for (int j = 0; j < columnCount; j++)
                            {
                                value = row[j].ToString().Trim();
                                // A leading apostrophe before a zero is dropped, so "'0123"
                                // becomes "0123"; other values are unchanged.
                                value = value.StartsWith("'0") ? value.Substring(1, value.Length - 1) : value;
                                strHtml.Append(value);
                                strHtml.Append("\t");
                            }
                            strHtml.Append("\t\n");
                        }

                        {
                            char[] xx = new[] { '\n' };
                            {
                                var bb = new[] { '\t' };
                                // Trims the trailer of the last line: first every trailing '\n',
                                // then every trailing '\t'. For example, "x\t\t\n" becomes "x",
                                // and if the last row ends in empty fields their tabs go as well.
                                string trimmed = strHtml
                                    .ToString()
                                    .TrimEnd(xx)
                                    .TrimEnd(bb);
                                strHtml.Clear();
                                strHtml.Append(trimmed);
                            }
                        }
                    }
                }
            }

            //写dbf文件
            if (fileType == ".dbf")
            {
                // Builds the same tab-separated text as the ".txt" branch, apostrophe rule
                // included. Binary DBF output is written by WriteDbfFile.
                int columnCount;
                foreach (DataColumn dc in dt.Columns)
                {
                    strHtml.Append(dc.ColumnName);
                    strHtml.Append("\t");
                }
                strHtml.Append("\t\n");
                {
                    columnCount = dt.Columns.Count;
                    {
                        string value = string.Empty;
                        foreach (DataRow row in dt.Rows)
                        {
                            for (int j = 0; j < columnCount; j++)
                            {
                                value = row[j].ToString().Trim();
                                value = value.StartsWith("'0") ? value.Substring(1, value.Length - 1) : value;
                                strHtml.Append(value);
                                strHtml.Append("\t");
                            }
                            strHtml.Append("\t\n");
                        }

                        {
                            char[] xx = new[] { '\n' };
                            {
                                var bb = new[] { '\t' };
                                string trimmed = strHtml
                                    .ToString()
                                    .TrimEnd(xx)
                                    .TrimEnd(bb);
                                strHtml.Clear();
                                strHtml.Append(trimmed);
                            }
                        }
                    }
                }
            }


            return strHtml.ToString();
        }

        /// <summary>
        ///   建立Dbf文件
        /// </summary>
        /// <param name="dt"> </param>
        /// <param name="fileName"> 文件名 </param>
        /// <returns> 文件路径 </returns>
        public string WriteDbfFile(DataTable dt, string fileName)
        {
            // Writes dt as a DBF file encoded in code page 936, under the ExcelDoc folder of the
            // web root, and returns the relative path "\ExcelDoc\<fileName>.dbf". FileMode.Create
            // overwrites any existing file of the same name. It needs a current HTTP request.
            string webFilePath = HttpContext.Current.Server.MapPath("~");
            // This forward-slash form is used only to check for and create the folder; the file
            // path itself is built with backslashes.
            string fileFolder = webFilePath.Replace("\\", "/") + "/ExcelDoc/";
            if (!Directory.Exists(fileFolder))
            {
                Directory.CreateDirectory(fileFolder);
            }
            //文件路径
            string fileRalativePath = "\\ExcelDoc\\" + fileName + ".dbf";
            // The file path is the application root joined with the relative path, for example
            // "C:\site" + "\ExcelDoc\r1.dbf".
            webFilePath = webFilePath + fileRalativePath;
            DbfFile dbfFile = new DbfFile(Encoding.GetEncoding(936));
            //创建Dbf文件
            dbfFile.Open(((Path.Combine(webFilePath))), System.IO.FileMode.Create);
            //写dbf文件
            foreach (DataColumn datacolumn in dt.Columns)
            {
                string columnName = datacolumn.ColumnName;
                switch (datacolumn.DataType.Name)
                {
                    // Floating and decimal values become numeric fields 15 wide with 3 decimals.
                    case "Double":
                    case "Float":
                    case "Decimal":
                        //金额等精确数据  
                        dbfFile.Header.AddColumn(new DbfColumn(columnName, DbfColumn.DbfColumnType.Number, 15, 3));
                        break;
                    case "Int16":
                    case "Int32":
                    case "Int64":
                    case "Int":
                        // Integer types become integer fields 15 wide with no decimals.
                        dbfFile.Header.AddColumn(new DbfColumn(columnName, DbfColumn.DbfColumnType.Integer, 15, 0));
                        break;
                    // Strings become 200-character character fields.
                    case "String":
                        //文本  
                        dbfFile.Header.AddColumn(new DbfColumn(columnName, DbfColumn.DbfColumnType.Character, 200, 0));
                        break;
                    case "DateTime":
                    case "Date":
                        //日期  
                        dbfFile.Header.AddColumn(new DbfColumn(columnName, DbfColumn.DbfColumnType.Date));
                        break;
                    // Booleans are stored as text, so the field holds the Convert.ToString form,
                    // such as "True".
                    case "Boolean":
                        //布尔  
                        dbfFile.Header.AddColumn(new DbfColumn(columnName, DbfColumn.DbfColumnType.Character, 200, 0));
                        break;
                    default:
                        // Types not listed, such as Single, Byte or Guid, fall back to a
                        // 200-character text field.
                        dbfFile.Header.AddColumn(new DbfColumn(columnName, DbfColumn.DbfColumnType.Character, 200, 0));
                        break;
                }
            }

            // One record object is reused for every row. Each column is overwritten before each
            // write, so no values carry over from the previous row.
            DbfRecord record = new DbfRecord(dbfFile.Header) { AllowDecimalTruncate = true };
            foreach (DataRow dr in dt.Rows)
            {
                for (int viLoop = 0; viLoop < dt.Columns.Count; viLoop++)
                {
                    // Every value is written as its trimmed string form; DBNull becomes "".
                    record[viLoop] = Convert.ToString(dr[viLoop]).Trim();
                }
                dbfFile.Write(record, true);
            }
            dbfFile.Close();

            return fileRalativePath;
        }

        #region  路径

        /// <summary>
        ///         新建文件
        /// </summary>
        /// <param name="path">
        ///   路径
        /// </param>
        /// <param name="fileType">
        ///   扩展名
        /// </param>
        /// <param name="fileName">
        ///   文件名
        /// </param>
        /// <param name="dt">
        ///   要写入的datatalbe
        /// </param>
        /// <returns> 返回写入的文件路径 </returns>
        public string ExportMuilt_File(string path, string fileType, string fileName, DataTable dt)
        {
            // Writes dt as tab-separated text encoded in GB2312 to path + fileName + fileType, so
            // path must end with a separator. It returns the file name followed by "<br />", which
            // lets callers join several results into HTML. An empty table, an unknown extension or
            // any exception returns "".
            string strHtml = string.Empty;
            if (dt.Rows.Count == 0)
            {
                return string.Empty;
            }
            try
            {
                fileType = fileType.ToLower();
                if (fileType == ".xls")
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (DataColumn dc in dt.Columns)
                    {
                        sb.Append(dc.ColumnName);
                        sb.Append("\t");
                    }
                    // Rows are separated by "\t\n" only between rows, so the file ends with the
                    // last row's trailing tab and no line break.
                    sb.Append("\t\n");
                    int columnCount = dt.Columns.Count;
                    string value = string.Empty;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        for (int j = 0; j < columnCount; j++)
                        {
                            value = dr[j].ToString().Trim();
                            sb.Append(value);
                            sb.Append("\t");
                        }
                        if (i < dt.Rows.Count - 1)
                            sb.Append("\t\n");
                    }
                    StreamWriter Stream;
                    // The append flag is false, so an existing file is overwritten.
                    Stream = new StreamWriter(path + fileName + fileType, false, System.Text.Encoding.GetEncoding("gb2312"));
                    Stream.Write(sb.ToString());
                    Stream.Flush();
                    Stream.Close();
                    strHtml = fileName + fileType + "<br />";
                }

                //写txt文件
                if (fileType == ".txt")
                {
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (DataColumn dc in dt.Columns)
                        {
                            sb.Append(dc.ColumnName);
                            sb.Append("\t");
                        }
                        sb.Append("\t\n");
                        int columnCount;
                        {
                            columnCount = dt.Columns.Count;
                            {
                                string value = string.Empty;
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    DataRow dr = dt.Rows[i];
                                    for (int j = 0; j < columnCount; j++)
                                    {
                                        value = dr[j].ToString().Trim();
                                        // Only the ".txt" format drops a leading apostrophe before
                                        // a zero, such as "'0123"; ".xls" and ".dbf" keep it.
                                        value = value.StartsWith("'0") ? value.Substring(1, value.Length - 1) : value;
                                        sb.Append(value);
                                        sb.Append("\t");
                                    }
                                    if (i < dt.Rows.Count - 1)
                                        sb.Append("\t\n");
                                }
                                StreamWriter Stream;
                                Stream = new StreamWriter(path + fileName + fileType,
                                    false,
                                    Encoding.GetEncoding("gb2312"));
                                Stream.Write(sb.ToString());
                                Stream.Flush();
                                Stream.Close();
                                strHtml = fileName + fileType + "<br />";
                            }
                        }
                    }
                }

                //写dbf文件
                if (fileType == ".dbf")
                {
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (DataColumn dc in dt.Columns)
                        {
                            sb.Append(dc.ColumnName);
                            sb.Append("\t");
                        }
                        sb.Append("\t\n");
                        int columnCount;
                        {
                            columnCount = dt.Columns.Count;
                            {
                                string value = string.Empty;
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    DataRow dr = dt.Rows[i];
                                    for (int j = 0; j < columnCount; j++)
                                    {
                                        value = dr[j].ToString().Trim();
                                        sb.Append(value);
                                        sb.Append("\t");
                                    }
                                    if (i < dt.Rows.Count - 1)
                                        sb.Append("\t\n");
                                }
                                StreamWriter Stream;
                                Stream = new StreamWriter(path + fileName + fileType,
                                    false,
                                    Encoding.GetEncoding("gb2312"));
                                Stream.Write(sb.ToString());
                                Stream.Flush();
                                Stream.Close();
                                strHtml = fileName + fileType + "<br />";
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // The file name is set only after the stream is closed, and the catch discards every
            // exception. A failed write therefore returns "" with no other signal.
            return strHtml;
        }

        #endregion

        #region 编码

        /// <summary>
        /// Reads HttpContext.Current on every access.
        /// </summary>
        private HttpResponse Response
        {
            get
            {
                return HttpContext.Current.Response;
            }
        }

        /// <summary>
        /// UTF8格式输出编码模式
        /// </summary>
        /// <param name="inputs">inputs</param>
        /// <returns>outputs</returns>
        public string UTF8ToGB2312(string inputs)
        {
            // Encodes the string to UTF-8 bytes, converts those to GB2312 and decodes them again.
            // A character GB2312 cannot represent comes back as the replacement "?", while any
            // other character is unchanged. If the conversion throws, the input is returned as is.
            try
            {
                var utf8 = Encoding.GetEncoding(65001);
                var gb2312 = Encoding.GetEncoding("gb2312");
                var bytes_gb2312 = Encoding.Convert(utf8, gb2312, utf8.GetBytes(inputs));
                return gb2312.GetString(bytes_gb2312);
            }
            catch
            {
                return inputs;
            }
        }

        /// <summary>
        /// 从excel中加载数据
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="sheetName">excel中的表名</param>
        /// <returns></returns>
        public DataTable ExportExcelToDataTable(string filePath, string sheetName)
        {
            // The Jet 4.0 provider with Excel 8.0 opens the older binary workbook format. With the
            // provider's default header setting, the first sheet row becomes the column names; the
            // export methods below copy these names back as header captions.
            string olestr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filePath + ";" +
                            "Extended Properties=Excel 8.0;";
            using (OleDbConnection connection = new System.Data.OleDb.OleDbConnection(olestr))
            {
                // "]" is removed and "$" appended to name the sheet. For example, "Sheet1" becomes
                // "[Sheet1$]" and null becomes "[$]". The adapter is given the connection string.
                OleDbDataAdapter adapter = new OleDbDataAdapter("SELECT*FROM[" + (sheetName ?? "").Replace("]", "") + "$]", olestr);
                DataTable dt = new DataTable();
                try
                {
                    adapter.Fill(dt);
                }
                catch (Exception)
                {
                    // Any failure to read, such as a missing file or sheet, returns null; callers
                    // test for null before using the table.
                    return null;
                }
                return dt;
            }
        }

        #endregion

        /// <summary>
        /// 将Table以Html表格的格式输出
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public string ExportByDataTable(DataTable dt)
        {
            // Writes every row as an HTML table row with no header row. The first column of each
            // row is shown in red, and the remaining columns use the ToString form of each value.
            StringBuilder strHtml = new StringBuilder();
            strHtml.Append("<table cellSpacing='0' cellPadding='0' border='1' style='FONT-FAMILY: 宋体;font-size:10pt;border-width:1px;'>");
            int columnCount = dt.Columns.Count;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                strHtml.Append("<tr>");
                strHtml.AppendFormat("<td style='color:red'>{0}</td>", dt.Rows[i][0].ToString());
                for (int j = 1; j < columnCount; j++)
                {
                    strHtml.AppendFormat("<td>{0}</td>", dt.Rows[i][j]);
                }
                strHtml.Append("</tr>");
            }
            strHtml.Append("</table>");
            return strHtml.ToString();
        }

        #region 压缩zip文件
        /// <summary>
        /// Set by dlZipDir and read by addZipEntry to turn absolute file paths into entry names.
        /// </summary>
        private string strBaseDir = "";
        /// <summary>
        /// Zips every file under strPath into a new MemoryStream. With SharpZipLib's default
        /// ownership, closing the zip stream also closes ms, so callers read the bytes through
        /// ToArray, which still works on a closed MemoryStream.
        /// </summary>
        public MemoryStream dlZipDir(string strPath, string strFileName)
        {
            MemoryStream ms = new MemoryStream();
            ZipOutputStream s = new ZipOutputStream(ms);
            strBaseDir = strPath == null ? "" : strPath;
            addZipEntry(strBaseDir, s);
            s.Finish();
            s.Close();
            return ms;
        }

        /// <summary>
        /// Recurses into each subdirectory before adding the files of the current folder. An empty
        /// directory therefore adds no entry.
        /// </summary>
        private void addZipEntry(string PathStr, ZipOutputStream zos)
        {
            DirectoryInfo folder = new DirectoryInfo(PathStr);
            foreach (DirectoryInfo subFolder in folder.GetDirectories())
            {
                addZipEntry(subFolder.FullName, zos);
            }
            foreach (FileInfo file in folder.GetFiles())
            {
                FileStream fs = System.IO.File.OpenRead(file.FullName);
                // Each file is read into one buffer of its full length before it is written to the
                // zip stream.
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);
                // The entry name is the full path with forward slashes, with every occurrence of
                // strBaseDir removed. For example, base "D:/out" and file "D:\out\a\b.txt" give
                // "/a/b.txt".
                ZipEntry entry = new ZipEntry(file.FullName.Replace(@"\", @"/").Replace(strBaseDir, ""));
                zos.PutNextEntry(entry);
                zos.Write(buffer, 0, buffer.Length);
                fs.Close();
            }
        }
        #endregion

        #region 解压Zip

        /// <summary>
        ///   解压压缩文件到指定目录------(扩展方法)
        /// </summary>
        /// <param name="srcFilePath">
        ///   压缩文件的物理路径
        /// </param>
        /// <param name="targetDirPath">
        ///   文件解压缩的目标目录
        /// </param>
        /// <param name="pwd"></param>
        public static void ExtractPackFile(string srcFilePath, string targetDirPath, string pwd)
        {
            //定义FileStream流,读取压缩文件
            //定义ZipInputStream流，解压压缩包
            try
            {
                // Opens the archive and walks its entries in order, using pwd as the password only
                // when it is not empty. Each entry's directory is resolved under targetDirPath and
                // skipped when it lands outside. Missing folders are created, and file data is
                // copied out in chunks, overwriting existing files. Exceptions are rethrown to the
                // caller.
                using (FileStream fileStream = File.OpenRead(srcFilePath))
                {
                    using (ZipInputStream zipInputStream = new ZipInputStream(fileStream))
                    {
                        //解压密码    
                        zipInputStream.Password = string.IsNullOrEmpty(pwd)
                                                      ? zipInputStream.Password
                                                      : pwd;
                        // 循环来解压读取的ZipInputStream
                        ZipEntry entry;
                        // GetNextEntry returns null after the last entry, which ends the loop.
                        while ((entry = zipInputStream.GetNextEntry()) != null)
                        {
                            // On Windows, entry "a/b/c.txt" gives file name "c.txt" and directory
                            // "a\b". An entry at the archive root gives directory "", so its
                            // target is targetDirPath itself.
                            string fileName = Path.GetFileName(entry.Name);
                            string directoryName = Path.GetDirectoryName(entry.Name);
                            //解压文件到指定的目录
                            string targetpath = Path.Combine(
                                targetDirPath,
                                directoryName ?? "");
                            // The check applies to the directory part, so an entry named
                            // "../x/a.txt" resolves outside the target and is skipped. The file
                            // name has no separators, so a file in an accepted entry stays inside
                            // targetpath.
                            if (!IsWithinDirectory(targetDirPath, targetpath))
                            {
                                continue;
                            }
                            //建立子目录
                            try
                            {
                                // Work is done for directory entries and for file entries with a
                                // non-empty file name; other entries are passed over.
                                if (entry.IsDirectory || (!entry.IsDirectory && !string.IsNullOrEmpty(fileName)))
                                {
                                    if (!Directory.Exists(targetpath))
                                    {
                                        // The read-only clearing below runs only on a directory
                                        // created in this step.
                                        var dirinfo = Directory.CreateDirectory(targetpath);
                                        //文件夹设置可写
                                        var fileinfos = dirinfo.GetFileSystemInfos();
                                        foreach (var fi in fileinfos)
                                        {
                                            if ((fi.Attributes & FileAttributes.ReadOnly) != 0)
                                            {
                                                fi.Attributes = FileAttributes.Normal;
                                            }
                                        }
                                    }
                                    if (!entry.IsDirectory)
                                    {
                                        //文件全路径
                                        string fileFullPath = Path.Combine(targetpath,
                                                                           fileName);

                                        // File.Create overwrites an existing file. The loop copies
                                        // the current entry in blocks of up to 51200 bytes until
                                        // Read returns 0 at the end of the entry.
                                        using (FileStream streamWriter = File.Create(fileFullPath))
                                        {
                                            int size = 51200;
                                            byte[] data = new byte[size];
                                            while (true)
                                            {
                                                size = zipInputStream.Read(data,
                                                                           0,
                                                                           data.Length);
                                                if (size > 0)
                                                {
                                                    streamWriter.Write(data,
                                                                       0,
                                                                       size);
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        // The extracted file's attributes are reset to Normal
                                        // after writing.
                                        File.SetAttributes(fileFullPath, FileAttributes.Normal);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                throw ex;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Both paths are made absolute, trailing separators are trimmed, and exactly one separator
        /// is added; then a case-insensitive prefix test decides. For example, base "C:\t" and path
        /// "C:\t2\x" give "C:\t\" and "C:\t2\x\", which returns false, while equal paths return
        /// true. An empty argument stands for the current directory.
        /// </summary>
        private static bool IsWithinDirectory(string baseDir, string path)
        {
            char[] separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir).TrimEnd(separators) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        #endregion



        #region 条码验证处理

        /// <summary>
        ///   条码验证处理 根据Delphi程序,增加对18位码的处理及计算
        /// </summary>
        /// <param name="as_plu"> </param>
        /// <returns> </returns>
        public static string ValidateBarcode(string as_plu)
        {
            // Recomputes the trailing check digit of a numeric code. Trimmed lengths 7, 8, 12, 13,
            // 17 and 18 are accepted, and any other length is returned trimmed and unchanged. A
            // character that is not a digit in the used positions makes Convert.ToInt32 throw
            // FormatException.
            var ll_count = 0;
            var ll_sum1 = 0;
            var ll_checkCode = 0;
            var ll_count_18 = 0;
            var ll_sum1_18 = 0;
            var ll_sum2_18 = 0;
            var ll_checkCode_18 = 0;
            string as_item = as_plu.Trim();
            int ll_len;
            ll_len = as_item.Length;

            if (ll_len != 7 && ll_len != 12 && ll_len != 17 && ll_len != 8 && ll_len != 13 && ll_len != 18)
            {
                return as_item;
            }
            else
            {
                // Lengths 8, 13 and 18 are cut back to 7, 12 and 17, so an existing check digit is
                // discarded and calculated again. For example, 13 becomes 12 and 8 becomes 7.
                if (ll_len > 13)
                {
                    ll_len = 17;
                }
                else if (ll_len > 8)
                {
                    ll_len = 12;
                }
                else
                {
                    ll_len = 7;
                }

            }
            as_item = as_item.Substring(0, ll_len);

            // Eight-digit weighting: the first, third, fifth and seventh digits count three times,
            // and the others once. For example, "9638507" gives 3×24 + 14 = 86, so the check digit
            // is 4 and the result is "96385074".
            if (ll_len == 7)
            {
                // 前三位和后三位的奇偶顺序号相反

                ll_count = ll_count + (Convert.ToInt32(as_item.Substring(0, 1)) * 3);//第1位
                for (int ll_i = 1; ll_i <= 3; ll_i++) //3次循环
                {
                    // 奇数位求和
                    ll_count = ll_count + Convert.ToInt32(as_item.Substring((2 * ll_i), 1)) * 3; // 第3/5/7位
                    // 偶数位求和
                    ll_sum1 = ll_sum1 + Convert.ToInt32(as_item.Substring((2 * ll_i - 1), 1)); // 第2/4/6位
                }
            }
            else if (ll_len == 12)
            {
                // Twelve-digit weighting: digits at odd indexes count three times and digits at
                // even indexes once. For example, "400638133393" gives 3×23 + 20 = 89, so the
                // check digit is 1 and the result is "4006381333931".
                for (int ll_i = 1; ll_i <= 6; ll_i++)
                {
                    //偶数位求和
                    ll_count = ll_count + Convert.ToInt32(as_item.Substring((2 * ll_i - 1), 1)) * 3;// 第2/4/6/8/10/12位
                    //奇数位求和
                    ll_sum1 = ll_sum1 + Convert.ToInt32(as_item.Substring((2 * ll_i - 2), 1)); // 第1/3/5/7/9/11位
                }
            }
            else if (ll_len == 17)
            {
                // Seventeen-digit first sum: pass 8 is skipped, so the digits at indexes 14 and 15
                // are left out, and the guard turns the out-of-range index 17 into 0.
                for (int ll_i = 1; ll_i <= 9; ll_i++)
                {
                    //偶数位求和
                    if (ll_i != 8) //第8位不在计算范围内
                    {
                        ll_count = ll_count + (2 * ll_i - 1 < as_item.Length ? Convert.ToInt32(as_item.Substring((2 * ll_i - 1), 1)) * 3 : 0);
                        //奇数位求和
                        ll_sum1 = ll_sum1 + Convert.ToInt32(as_item.Substring((2 * ll_i - 2), 1));
                    }
                }
                // Second seventeen-digit sum with the weights swapped: even indexes count three
                // times, and odd indexes once, except index 15.
                for (int ll_i = 1; ll_i <= 9; ll_i++)
                {
                    ll_count_18 = ll_count_18 + Convert.ToInt32(as_item.Substring((2 * ll_i - 2), 1)) * 3;
                    if (ll_i != 8 && 2 * ll_i - 1 < as_item.Length)
                    {
                        ll_sum1_18 = ll_sum1_18 + Convert.ToInt32(as_item.Substring((2 * ll_i - 1), 1));
                    }
                }

            }

            //求校验位
            var ll_sum0 = ll_count + ll_sum1;
            // The check digit is 10 minus the last decimal digit of the sum, and 10 is written as
            // "0". For example, sums 89 and 90 give 1 and 0.
            ll_checkCode = 10 - Convert.ToInt32(ll_sum0.ToString().Substring(ll_sum0.ToString().Length - 1, 1));
            if (ll_checkCode == 10)
            {
                as_item = as_item + "0";
            }
            else
            {
                as_item = as_item + ll_checkCode.ToString();
            }

            // For 17-digit input the returned string is the 18-character code followed by the same
            // 17 digits and a second check digit, 36 characters in all.
            if (ll_len == 17)
            {
                ll_sum2_18 = ll_sum1_18 + ll_count_18;
                ll_checkCode_18 = 10 - Convert.ToInt32(ll_sum2_18.ToString().Substring(ll_sum2_18.ToString().Length - 1, 1));
                if (ll_checkCode_18 == 10)
                {
                    as_item = as_item + as_item.Substring(0, ll_len) + "0";
                }
                else
                {
                    as_item = as_item + as_item.Substring(0, ll_len) + ll_checkCode_18.ToString();
                }
            }


            return as_item;
        }
        #endregion

        /// <summary>
        /// Splits a weighed-item code when its first two characters equal the Fresh_BarCode_Mark
        /// setting, which defaults to "22". Characters 2 to 6 give the item code and characters 7
        /// to 11 the weight with three decimals. For an 18-character code, characters 12 to 16 give
        /// the price when Fresh_Money_Decimal is set. A code that does not match returns "", "0",
        /// "0".
        /// </summary>
        public static Dictionary<string, string> GetItemInfo(string strItemNo)
        {
            int intFreshServiceLength = 2;//服务单位位数
            int intCodeLength = 5;//编码位数
            int intWeightLength = 5;//重量位数
            int intPriceLength = 5;//价格位数
            string strFreshWeight = "0";
            string strFreshPrice = "0";
            string strSaleItemBarcode = string.Empty;
            string strItemFreshService = string.Empty;
            var strFreshService = "22";
            var dd = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Fresh_BarCode_Mark");
            if (dd != null && !string.IsNullOrEmpty(dd.Value))
                strFreshService = dd.Value.Trim();

            // Substring throws for a code shorter than two characters, and a matching code needs
            // at least 12 characters for the weight to be read.
            strItemFreshService = strItemNo.Substring(0, intFreshServiceLength);
            if (!string.IsNullOrEmpty(strItemFreshService))
            {
                if (strItemFreshService == strFreshService)
                {
                    strSaleItemBarcode = strItemNo.Substring(intFreshServiceLength, intCodeLength);
                    strFreshWeight = strItemNo.Substring(intFreshServiceLength + intCodeLength, intWeightLength);
                    // The five weight digits become two integer digits and three decimals. For
                    // example, "01250" becomes "01.250".
                    strFreshWeight = strFreshWeight.Substring(0, 2) + "." + strFreshWeight.Substring(2, 3);

                    if (strItemNo.Length == 18)
                    {
                        var _QuanerelShopSetting = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Fresh_Money_Decimal");
                        if (_QuanerelShopSetting != null && !string.IsNullOrWhiteSpace(_QuanerelShopSetting.Value))
                        {
                            var strFreshMoneyDecimals = BaseUtil.VarToInt(_QuanerelShopSetting.Value);
                            strFreshPrice = strItemNo.Substring(intFreshServiceLength + intCodeLength + intPriceLength, intPriceLength);
                            // The setting gives the number of price decimals and must lie between
                            // 0 and 5. For example, code "22" "01234" "01250" "00990" plus one
                            // more character, with 2 decimals, returns "01234", "01.250" and
                            // "009.90". With 0 decimals the price is "00990.".
                            strFreshPrice = strFreshPrice.Substring(0, strFreshPrice.Length - strFreshMoneyDecimals) + "." + strFreshPrice.Substring(strFreshPrice.Length - strFreshMoneyDecimals, strFreshMoneyDecimals);
                        }
                    }
                }
            }
            Dictionary<string, string> result = new Dictionary<string, string>();
            result.Add("ItemBarcode", strSaleItemBarcode);
            result.Add("ItemWeight", strFreshWeight);
            result.Add("ItemPrice", strFreshPrice);
            return result;
        }

        #region 点击导出Excel操作 Aspose.Cell组件
        /// <summary>
        /// v1.4 凭证平台
        /// </summary>
        /// <param name="savePath"></param>
        /// <param name="dtVoucherData"></param>
        /// <param name="tempPath"></param>
        /// <returns></returns>
        public Aspose.Cells.Workbook ExcelOneSheetExport12(DataTable dtVoucherData, string tempPath, string savePath)
        {
            // Opens the template and renames its first sheet. Each field name in the list becomes
            // a cell comment in row 0, and the data is written unconverted from row 1, below the
            // template header. The workbook is returned unsaved, so the caller saves it.
            Workbook wk = new Workbook(tempPath);

            Worksheet ws = wk.Worksheets[0];
            ws.Name = "凭证导入导出";

            //批注内容
            String[] ss = new String[] {"MadeDate", "DocType", "DocCode", "DocSouceType", "IsDefrence", "AttachedvoucherNum", "Summary", "accountCode","accountName","currency", "ExchangeRate", "Quantity", "Price", "Direction", "OrigAmount",
                "Amount", "billNo", "billDate", "BizNo", "BizDate", "dueDate", "ClerkCode", "ClerkName", "BankAccountName", "SettlestyleName","AuxAccCustomerCode",	"AuxAccCustomerName", "AuxAccDepartmentCode",	"AuxAccDepartmentName",
		"AuxAccInventoryCode",	"AuxAccInventoryName",	"AuxAccPersonCode",	"AuxAccPersonName",	"AuxAccProjectCode", "AuxAccProjectName", "Exauxacc1Code",	"Exauxacc1Name",	"Exauxacc2Code",	"Exauxacc2Name",	"Exauxacc3Code",	"Exauxacc3Name",	"Exauxacc4Code",	"Exauxacc4Name",	"Exauxacc5Code",	"Exauxacc5Name",	"Exauxacc6Code",
		"Exauxacc6Name",	"Exauxacc7Code",	"Exauxacc7Name",	"Exauxacc8Code",	"Exauxacc8Name",	"Exauxacc9Code",	"Exauxacc9Name",	"Exauxacc10Code",	"Exauxacc10Name"};

            // Comments are placed on columns 0 through the list length minus one, whatever the
            // number of data columns.
            for (int i = 0; i < ss.Length; i++)
            {
                int commentIndex = ws.Comments.Add(0, i);
                ws.Comments[commentIndex].Note = ss[i];
            }

            for (int row = 0; row < dtVoucherData.Rows.Count; row++)
            {
                for (int cell = 0; cell < dtVoucherData.Columns.Count; cell++)
                {
                    ws.Cells[row + 1, cell].PutValue(dtVoucherData.Rows[row][cell]);
                }
            }
            return wk;
        }

        /// <summary>
        /// 1.4 凭证平台处理
        /// </summary>
        /// <param name="dtVoucherData"></param>
        /// <param name="tempPath"></param>
        /// <param name="savePath"></param>
        /// <returns></returns>
        public Aspose.Cells.Workbook ExcelOneSheetExport14(DataTable dtVoucherData, string tempPath, string savePath)
        {
            // Fills the template's first sheet from row 1, converting each value by its column
            // name. Names in _int are written as integers through VarToInt, names in _double as
            // floats through VarToFloat, and other columns as the raw value.
            Workbook wk = new Workbook(tempPath);

            Worksheet ws = wk.Worksheets[0];
            string[] _int = new string[] { "会计期间", "凭证号", "分录号", "方向", "附件数量", "过账标记", "删除标记", "凭证序号", "是否有现金流量" };//"凭证条目类型"有导出报错情况
            string[] _double = new string[] { "汇率", "原币金额", "数量", "单价", "借方金额", "贷方金额" };
            for (int row = 0; row < dtVoucherData.Rows.Count; row++)
            {
                for (int cell = 0; cell < dtVoucherData.Columns.Count; cell++)
                {
                    if (_int.Contains(dtVoucherData.Columns[cell].ColumnName))
                    {
                        ws.Cells[row + 1, cell].PutValue(BaseUtil.VarToInt(dtVoucherData.Rows[row][cell]));
                    }
                    else if (_double.Contains(dtVoucherData.Columns[cell].ColumnName))
                    {
                        ws.Cells[row + 1, cell].PutValue(BaseUtil.VarToFloat(dtVoucherData.Rows[row][cell]));
                    }
                    else
                    {
                        ws.Cells[row + 1, cell].PutValue(dtVoucherData.Rows[row][cell]);
                    }
                }
            }
            return wk;
        }


        /// <summary>
        /// 1.5 凭证平台处理 总账导出
        /// </summary>
        /// <param name="dsVoucherData"></param>
        /// <param name="tempPath"></param>
        /// <param name="savePath"></param>
        /// <returns></returns>
        public Aspose.Cells.Workbook ExcelSheetExport15(DataSet dsVoucherData, string tempPath, string savePath)
        {
            // Writes each table of the set to "Sheet1", "Sheet2" and so on in a new workbook,
            // adding a sheet when the name indexer returns null. Header captions are copied into
            // row 0 from the template sheet of the same name, data starts at row 1, and values are
            // converted by column name as in the method above.
            Workbook wk = new Workbook();
            string[] _int = new string[] { "附件张数", "分录内码" };
            string[] _double = new string[] { "金额", "外币", "数量", "单价", "汇率" };
            for (int i = 0; i < dsVoucherData.Tables.Count; i++)
            {
                if (wk.Worksheets["Sheet" + (i + 1).ToString()] == null)
                {
                    wk.Worksheets.Add("Sheet" + (i + 1).ToString());
                }
                Worksheet ws = wk.Worksheets["Sheet" + (i + 1).ToString()];
                DataTable dt = dsVoucherData.Tables[i];
                // Reads the template through the Jet provider. When it cannot be read, the null
                // result leaves row 0 empty, and the data rows are still written.
                DataTable dtr = ExportExcelToDataTable(tempPath, "Sheet" + (i + 1).ToString());//字段名称
                if (dtr!=null)
                {
                    for (int c = 0; c < dtr.Columns.Count;c++)
                {
                    ws.Cells[0, c].PutValue(dtr.Columns[c].Caption);//标头
                }
                }
                for (int row = 0; row < dt.Rows.Count; row++)
                {
                    for (int cell = 0; cell < dt.Columns.Count; cell++)
                    {
                        if (_int.Contains(dt.Columns[cell].ColumnName))
                        {
                            ws.Cells[row + 1, cell].PutValue(BaseUtil.VarToInt(dt.Rows[row][cell]));
                        }
                        else if (_double.Contains(dt.Columns[cell].ColumnName))
                        {
                            ws.Cells[row + 1, cell].PutValue(BaseUtil.VarToFloat(dt.Rows[row][cell]));
                        }
                        else
                        {
                            ws.Cells[row + 1, cell].PutValue(dt.Rows[row][cell]);
                        }
                    }
                }
            }
            return wk;
        }

        /// <summary>
        /// 1.6 凭证平台处理 明细表导出
        /// </summary>
        /// <param name="dtVoucherData"></param>
        /// <param name="tempPath"></param>
        /// <param name="savePath"></param>
        /// <returns></returns>
        public Aspose.Cells.Workbook ExcelOneSheetExport16(DataTable dtVoucherData, string tempPath, string savePath)
        {
            // Targets Sheet1 of a new workbook. With a readable template, row 0 gets its captions.
            // Otherwise A1 gets instruction text, A2 a field mapping list, and row 1 column
            // labels, with required fields prefixed by "*".
            Workbook wk = new Workbook();
            string[] _int = new string[] { "凭证号", "凭证序号", "是否有现金流量" };//"凭证条目类型"有导出报错情况
            string[] _double = new string[] { "借方金额", "贷方金额" };
            Worksheet ws = wk.Worksheets["Sheet" + (1).ToString()];
            DataTable dtr = ExportExcelToDataTable(tempPath, "Sheet" + (1).ToString());//带格式
            if (dtr!=null)
            {
                for (int c = 0; c < dtr.Columns.Count; c++)
            {
                ws.Cells[0, c].PutValue(dtr.Columns[c].Caption);//标头
            }
            }
            else
            {
                //描述
                ws.Cells[0, 0].PutValue("*导入须知:\n1.表格中不能增、删、改列及固有内容\n2.所有内容必须为文本格式;表格中有多个档案名称字段是为了实现多语,如果没有多语只录第一个名称字段即可\n3.枚举项输入错误时，则按默认值处理;勾选框的导入需输入N、Y\n4.导入带有子表的档案时,表格中主表与子表之间必须有一空行,且主、子表对应数据需加上相同的行号\n5.辅助核算字段保存凭证分录的辅助核算信息，格式为\"辅助核算值编码：辅助核算项目类型编码\"\n 例如：002:0004。前面的002表示辅助核算值编码，后面的0004表示辅助核算项目类型编码\n如果想导入总账，需按照上述例子中的格式填好辅助核算值编码和辅助核算类型编码");
                //关联的表单
                ws.Cells[1, 0].PutValue("\"null_$head,main_m_pk_accountingbook,main_m_pk_vouchertype,main_m_num,main_pk_prepared,main_m_prepareddate,m_explanation,m_accsubjcode,m_pk_currtype,m_debitamount,m_localdebitamount,m_creditamount,m_localcreditamount,m_checkstyle,ass_1,ass_2,ass_3,ass_4,ass_5,ass_6,ass_7,ass_8,ass_9\"");

                // Columns 1 to 21 of row 1 hold the labels, and column 0 keeps the mapping text,
                // which is why the data below is shifted one column to the right.
                ws.Cells[1, 1].PutValue("* 核算账簿");
                ws.Cells[1, 1].GetStyle().ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0);//设置为红色
                ws.Cells[1, 2].PutValue("* 凭证类别编码");
                ws.Cells[1, 2].GetStyle().ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0);
                ws.Cells[1, 3].PutValue("* 凭证号");
                ws.Cells[1, 3].GetStyle().ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0);
                ws.Cells[1, 4].PutValue("* 制单人编码");
                ws.Cells[1, 4].GetStyle().ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0);
                ws.Cells[1, 5].PutValue("* 制单人日期");
                ws.Cells[1, 5].GetStyle().ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0);
                ws.Cells[1, 6].PutValue("* 摘要");
                ws.Cells[1, 6].GetStyle().ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0);
                ws.Cells[1, 7].PutValue("* 科目编码");
                ws.Cells[1, 7].GetStyle().ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0);
                ws.Cells[1, 8].PutValue("* 币种");
                ws.Cells[1, 8].GetStyle().ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0);
                ws.Cells[1, 9].PutValue("* 原币借方金额");
                ws.Cells[1, 9].GetStyle().ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0);
                ws.Cells[1, 10].PutValue("* 本币借方金额");
                ws.Cells[1, 10].GetStyle().ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0);
                ws.Cells[1, 11].PutValue("* 原币贷方金额");
                ws.Cells[1, 11].GetStyle().ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0);
                ws.Cells[1, 12].PutValue("* 本币贷方金额");
                ws.Cells[1, 12].GetStyle().ForegroundColor = System.Drawing.Color.FromArgb(255, 0, 0);
                ws.Cells[1, 13].PutValue("辅助核算1");
                ws.Cells[1, 14].PutValue("辅助核算2");
                ws.Cells[1, 15].PutValue("辅助核算3");
                ws.Cells[1, 16].PutValue("辅助核算4");
                ws.Cells[1, 17].PutValue("辅助核算5");
                ws.Cells[1, 18].PutValue("辅助核算6");
                ws.Cells[1, 19].PutValue("辅助核算7");
                ws.Cells[1, 20].PutValue("辅助核算8");
                ws.Cells[1, 21].PutValue("辅助核算9");


                //说明前言
                ws.Cells.SetColumnWidth(0, 100);
                // Column A and row 0 are enlarged so that the instruction text in A1 has room.
                ws.Cells.SetRowHeight(0, 100);
            }
            // Data starts at row 2 and column 1, so with a template the row 1 captions, such as
            // the one in A2, stay in place. Values are converted by column name as in the other
            // export methods.
            for (int row = 0; row < dtVoucherData.Rows.Count; row++)
            {
                for (int cell = 0; cell < dtVoucherData.Columns.Count; cell++)
                {
                    if (_int.Contains(dtVoucherData.Columns[cell].ColumnName))
                    {
                        ws.Cells[row + 2, cell + 1].PutValue(BaseUtil.VarToInt(dtVoucherData.Rows[row][cell]));
                    }
                    else if (_double.Contains(dtVoucherData.Columns[cell].ColumnName))
                    {
                        ws.Cells[row + 2, cell + 1].PutValue(BaseUtil.VarToFloat(dtVoucherData.Rows[row][cell]));
                    }
                    else
                    {
                        ws.Cells[row + 2, cell + 1].PutValue(dtVoucherData.Rows[row][cell]);
                    }
                }
            }
            return wk;
        }



        /// <summary>
        /// v1.7 手动导出凭证
        /// </summary>
        /// <param name="dtVoucherData"></param>
        /// <param name="tempPath"></param>
        /// <returns></returns>
        public Aspose.Cells.Workbook ExcelExport(DataTable dtVoucherData, string tempPath)
        {
            // The added "t_Schema" sheet gives the loop two sheets: index 0, renamed "Page1",
            // takes the header captions from the template's Page1 sheet and the data from row 1.
            // Index 1 becomes a copy of the template's t_Schema sheet.
            Workbook wk = new Workbook();
            wk.Worksheets.Add("t_Schema");

            for (int i = 0; i < wk.Worksheets.Count; i++)
            {
                System.Data.DataTable dt = new System.Data.DataTable();


                Worksheet ws = wk.Worksheets[i];

                if (i == 0)
                {
                    ws.Name = "Page1";
                    dt = dtVoucherData;
                    System.Data.DataTable dt1 = this.ExportExcelToDataTable(tempPath, "Page1");
                    for (int column = 0; dt1 != null && column < dt1.Columns.Count; column++)
                    {
                        ws.Cells[0, column].PutValue(dt1.Columns[column].Caption);
                    }

                    for (int row = 0; row < dt.Rows.Count; row++)
                    {
                        for (int cell = 0; cell < dt.Columns.Count; cell++)
                        {
                            ws.Cells[row + 1, cell].PutValue(dt.Rows[row][cell]);
                        }
                    }

                }
                // Template row r is written to sheet row r + 1, and the captions go into row 0
                // while the first row is copied. A schema sheet with no data rows therefore gets
                // no header either.
                if (i == 1)
                {
                    DataTable dt1 = this.ExportExcelToDataTable(tempPath, "t_Schema");
                    for (int row = 0; dt1 != null && row < dt1.Rows.Count; row++)
                    {
                        for (int cell = 0; cell < dt1.Columns.Count; cell++)
                        {
                            if (row == 0)
                            {
                                ws.Cells[row, cell].PutValue(dt1.Columns[cell].Caption);
                            }
                            ws.Cells[row + 1, cell].PutValue(dt1.Rows[row][cell]);
                        }
                    }
                }
            }
            return wk;
        }

        /// <summary>
        /// v1.7 一个sheet表导出凭证
        /// </summary>
        /// <param name="dtVoucherData"></param>
        /// <param name="tempPath"></param>
        /// <returns></returns>
        public Aspose.Cells.Workbook ExcelOneSheetExport(DataTable dtVoucherData, string tempPath)
        {
            // Only the sheet at index 0 is filled, renamed "Page1". It takes its header captions
            // from the template's Page1 sheet and unconverted data from row 1; other default
            // sheets stay empty.
            Workbook wk = new Workbook();
            for (int i = 0; i < wk.Worksheets.Count; i++)
            {
                System.Data.DataTable dt = new System.Data.DataTable();

                Worksheet ws = wk.Worksheets[i];

                if (i == 0)
                {
                    ws.Name = "Page1";
                    dt = dtVoucherData;
                    System.Data.DataTable dt1 = this.ExportExcelToDataTable(tempPath, "Page1");
                    for (int column = 0; dt1 != null && column < dt1.Columns.Count; column++)
                    {
                        ws.Cells[0, column].PutValue(dt1.Columns[column].Caption);
                    }

                    for (int row = 0; row < dt.Rows.Count; row++)
                    {
                        for (int cell = 0; cell < dt.Columns.Count; cell++)
                        {
                            ws.Cells[row + 1, cell].PutValue(dt.Rows[row][cell]);
                        }
                    }
                }
            }
            return wk;
        }

        #endregion
    }
}
