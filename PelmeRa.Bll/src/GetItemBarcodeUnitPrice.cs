/*
 * Tags GetItemBarcodeUnitPrice with procedure name Bi_Pr_Get_ItemBarcodeUnitPrice and declares
 * eight strings: sheet type, operator and branch context, supplier, customer, Barcode and Message.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Get_ItemBarcodeUnitPrice")]
    public class GetItemBarcodeUnitPrice : StoredProc
    {
        public string SheetType;
        public string OperId;
        public string OperBranchId;
        public string BranchId;
        public string SupplierId;
        public string CustomerId;
        public string Barcode;
        public string Message;
    }
}
