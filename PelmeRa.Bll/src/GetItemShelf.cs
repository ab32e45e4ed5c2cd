/*
 * Combines shelf, barcode and item filters, an operator, a branch, a message string and paging
 * ints for Bi_Pr_Get_ItemShelf.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Bi_Pr_Get_ItemShelf")]
    public class GetItemShelf : StoredProc
    {
        public string OperId;
        public string ItemShelfId; 
        public string Barcode;
        public string ItemId;
        /// <summary>
        /// Message is an ordinary string field like the filters, and nothing in this class reads or
        /// writes it.
        /// </summary>
        public string Message;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
        public string BranchId;
    }
}
