/*
 * Tags UpdateBarcode with procedure name Bi_Pr_Update_Barcode, holding ItemId, Barcode and
 * NewBarcode strings.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Update_Barcode")]
    public class UpdateBarcode : StoredProc
    {
        public string ItemId;
        public string Barcode;
        public string NewBarcode;
    }
}
