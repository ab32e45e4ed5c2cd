/*
 * Tags GetItem with procedure name Bi_Pr_Get_Item, with string lookup context for sheet, operator,
 * branches and partners, a double ActualQty, then Mode, Message and InPutStr strings.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Get_Item ")]
    public class GetItem : StoredProc
    {
        public string SheetType;
        public string OperId;
        public string OperBranchId;
        public string BranchId;
        public string DestBranchId;
        public string SupplierId;
        public string CustomerId;
        public string ItemId;
        public string OptionId;
        /// <summary>
        /// ActualQty is the one non-string field; unset it stays 0.0.
        /// </summary>
        public double ActualQty;
        public string VipClsId;
        public string Mode;
        public string Message;
        public string InPutStr;
    }
}
