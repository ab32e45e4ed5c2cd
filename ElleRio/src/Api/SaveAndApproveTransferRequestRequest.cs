/*
 * Pairs a transfer request header with its sheet detail lines in one request.
 */
using System.Collections.Generic;
using ElleRio.Sheet;

namespace ElleRio.Api
{
    public class SaveAndApproveTransferRequestRequest
    {
        public List<SheetDetail> SheetDetailList { get; set; }
        public TransferRequest TransferRequest { get; set; }
    }
}
