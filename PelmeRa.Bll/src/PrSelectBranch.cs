/*
 * Tags PrSelectBranch with procedure name Bi_Pr_Select_Branch and declares fourteen string
 * filters, from sheet type and operator rights through partner and branch ids to PropertyId,
 * BranchRegion, Param, Name and OptionId.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Select_Branch")]
    public class PrSelectBranch:StoredProc
    {
        public string SheetType;
        public string OperId;
        /// <summary>
        /// ListDetailFlag is a string like OperSuperGrantFlag, not a bool.
        /// </summary>
        public string ListDetailFlag;
        public string OperBranchId;
        public string OperSuperGrantFlag;
        public string SupplierId;
        public string CustomerId;
        public string BranchId;
        public string DestBranchId;
        public string PropertyId;
        public string BranchRegion;
        public string Param;
        public string Name;
        public string OptionId;
        /// <summary>
        /// CurrentPage, PageSize and TotalSize are the only ints; unset, each is 0.
        /// </summary>
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;

     
    }
}
