/*
 * Carries a single integer report id for Rpt_Pr_Query_Rpt_List_Filters, which is 0 if left unset.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Rpt_Pr_Query_Rpt_List_Filters")]
    public class GetRptListFilters : StoredProc
    {
        public int RptId;
    }
}
