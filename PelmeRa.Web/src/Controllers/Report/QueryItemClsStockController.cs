/*
 * Maps fields of a report row into navigation parameters, passing the row's itemclsid on as
 * ParentId and its branchid as BranchId.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Report
{
    public class QueryItemClsStockController : NavReportController
    {
        protected override void NavDynamicParams(Dictionary<string, object> dynParams, dynamic rowData)
        {
            // A null field leaves its key unset, so any existing entry for that key stays.
            if (rowData.itemclsid != null)
            {
                dynParams["ParentId"] = rowData.itemclsid.Value;
            }
            if (rowData.branchid != null)
            {
                dynParams["BranchId"] = rowData.branchid.Value;
            }
            
        }
    }
}
