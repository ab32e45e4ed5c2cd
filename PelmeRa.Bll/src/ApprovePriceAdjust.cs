/*
 * Tags ApprovePriceAdjust with procedure name Bi_Pr_Approve_PriceAdjust and gives it one SheetId
 * string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Approve_PriceAdjust")]
    public class ApprovePriceAdjust : StoredProc
    {
        public string SheetId;
        public ApprovePriceAdjust()
        { }
    }
}
