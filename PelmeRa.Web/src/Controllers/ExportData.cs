/*
 * Pairs the columns chosen for an export with the report data they apply to.
 */
using PelmeRa.Model.Report;
using PelmeRa.Web.Models;
using System.Collections.Generic;

namespace PelmeRa.Web.Controllers
{
    public class ExportData
    {
        public List<ExportColumn> Columns { get; set; }

        public ReportData ReportData { get; set; }
    }
}
