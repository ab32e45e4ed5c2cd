/*
 * Holds export options: section switches, all on except AppendIndex, plus the title, operator
 * name, query text and a totals table.
 */
using System.Web;

namespace PelmeRa.Web.ExcelTool
{
    public class ExcelFormat
    {
        public bool AppendTitle = true;
        public bool AppendExportInfo = true;
        public bool AppendQueryCondin = true;
        public bool AppendDataHead = true;
        public bool AppendData = true;
        public bool AppendIndex;
        public string Title = "";
        public string OperName = "";
        public string QueryParamStr = "";
        public System.Data.DataTable TotalData;
   }
}
