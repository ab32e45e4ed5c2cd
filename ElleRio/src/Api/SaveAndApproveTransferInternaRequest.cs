/*
 * Pairs a transfer-in header with its sheet detail lines in one request.
 */
using System.Collections.Generic;
using ElleRio.Sheet;

namespace ElleRio.Api
{
    public class SaveAndApproveTransferInternaRequest
    {
        public List<SheetDetail> SheetDetailList { get; set; }
        public TransferIn TransferIn { get; set; }
    }
}
