/*
 * Pairs a sheet id with an item status string for the Bi_Pr_Approve_ItemEliminate procedure, and
 * the class has no methods.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Bi_Pr_Approve_ItemEliminate")]
    public class ApproveItemEliminate : StoredProc
    {
        public string SheetId;
        public string ItemStatus;
    }
}
