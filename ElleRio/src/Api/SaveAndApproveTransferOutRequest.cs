/*
 * Pairs a transfer-out header with its sheet detail lines in one request.
 */
using System.Collections.Generic;
using ElleRio.Sheet;

namespace ElleRio.Api
{
    public class SaveAndApproveTransferOutRequest
    {
        public List<SheetDetail> SheetDetailList { get; set; }
        public TransferOut TransferOut { get; set; }
    }
}
