/*
 * Declares one hook that takes a report id and two data tables and returns an object.
 */
using System.Data;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Web.CustomReportBusiness
{
    interface ICustomReport
    {
        object GetDataAfter(string reportId, DataTable dt, DataTable tableRef);
    }
}
