/*
 * Tags ApproveCombineSplit with procedure name St_Pr_Approve_CombineSplit and gives it one SheetId
 * string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("St_Pr_Approve_CombineSplit")]
    public class ApproveCombineSplit : StoredProc
    {
        public string SheetId;
        public ApproveCombineSplit()
        { }
    }
}
