/*
 * Tags ClearData with procedure name Bi_Pr_Delete_SheetDate and declares eleven string fields:
 * IsAll, seven Left-prefixed values, the operator and branch pair, and Errtext.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Delete_SheetDate")]
    public class ClearData : StoredProc
    {
        /// <summary>
        /// Every field here is a string, IsAll and each Left value included, so none is a bool.
        /// </summary>
        public string IsAll;
        public string LeftIntegral;
        public string LeftSaving;
        public string LeftStock;
        public string LeftSysSn;
        public string LeftPromotion;
        public string LeftPlan;
        public string LeftRegularDinner;//定时器数据
        public string OperId;
        public string OperBranchId;
        public string Errtext;   
    }
}
