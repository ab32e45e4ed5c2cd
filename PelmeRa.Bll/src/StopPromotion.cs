/*
 * Tags StopPromotion with procedure name Bi_Pr_Stop_Promotion and one SheetId string field.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Stop_Promotion")]
    public class StopPromotion : StoredProc
    {
        public string SheetId;
        public StopPromotion()
        { }
    }
}
