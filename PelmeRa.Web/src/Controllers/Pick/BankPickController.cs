/*
 * Narrows a Bank pick list by returning a SQL filter fragment, so that only banks linked to the
 * given BranchId through BankBranch remain.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using ZalvoRa.Core;
using System;

namespace PelmeRa.Web.Controllers.Pick
{
    public class BankPickController : PickController<Bank>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string sqlstr = " 1=1 ";

            string branchId = param.BranchId;
            // With no BranchId the always-true 1=1 stays alone. Quotes are doubled, so B'1 is
            // spliced as 'B''1'.
            if (branchId != null)
                sqlstr += string.Format("and Id in (select BankId from BankBranch where branchId ='{0}' )", branchId.Replace("'", "''"));
           
            return sqlstr;         

        }
    }
}
