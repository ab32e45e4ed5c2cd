/*
 * Tags PromotionToBulletinContent with procedure name Bi_Pr_PromotionToBulletinContent and one
 * SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_PromotionToBulletinContent")]
    public class PromotionToBulletinContent : StoredProc
    {
        public string SheetId;
        public PromotionToBulletinContent()
        { }
    }
}
