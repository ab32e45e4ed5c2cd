/*
 * Tags GetLeaguItemPrice with procedure name Bi_Pr_Get_LeaguItemPrice, holding LeagueId, Barcode,
 * ItemId and Message strings and three paging ints.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Get_LeaguItemPrice")]
    public class GetLeaguItemPrice : StoredProc
    {
        public string LeagueId;
        public string Barcode;
        public string ItemId;
        public string Message;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
