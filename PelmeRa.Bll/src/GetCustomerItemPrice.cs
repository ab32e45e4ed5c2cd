/*
 * Tags GetCustomerItemPrice with procedure name Bi_Pr_Get_CustomerItemPrice, with SqlFilter,
 * OperId and Message strings and three paging ints.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Get_CustomerItemPrice")]
    public class GetCustomerItemPrice : StoredProc
    {
        public string SqlFilter;
        public string OperId;
        public string Message;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
