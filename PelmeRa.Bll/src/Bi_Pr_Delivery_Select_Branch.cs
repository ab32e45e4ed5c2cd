/*
 * Gathers branch search filters, the operator and operator branch, a Param string and paging
 * values for Bi_Pr_Delivery_Select_Branch as plain public fields.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Bi_Pr_Delivery_Select_Branch")]
    public class Bi_Pr_Delivery_Select_Branch : StoredProc
    {
        public string SearchType;
        public string OperId;
        public string OperBranchId;
        public string SelectBranchId;
        public string SelectBranchRegion;
        public string SelectName;
        public string SelectProperty;
        public string Param;
        /// <summary>
        /// CurrentPage, PageSize and TotalSize are ints that stay 0 unless set, while the string
        /// filters start as null.
        /// </summary>
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
