/*
 * Tags ApproveTransferInternal with procedure name St_Pr_Approve_TransferInternal and holds a
 * single SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("St_Pr_Approve_TransferInternal")]
    public class ApproveTransferInternal : StoredProc
    {
        public string SheetId;
        public ApproveTransferInternal()
        { }
    }
}
