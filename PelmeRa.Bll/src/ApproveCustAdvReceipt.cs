/*
 * Tags ApproveCustAdvReceipt with procedure name Ac_Pr_Approve_CustAdvReceipt and holds a single
 * SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Ac_Pr_Approve_CustAdvReceipt")]
    public class ApproveCustAdvReceipt : StoredProc
    {
        public string SheetId;
        public ApproveCustAdvReceipt()
        { }
    }
}
