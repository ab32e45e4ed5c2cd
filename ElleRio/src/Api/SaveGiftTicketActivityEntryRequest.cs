/*
 * Bundles promotion gift entries, retail entry entities and an operating branch id into one
 * request.
 */
using System.Collections.Generic;
using ElleRio.Sheet;

namespace ElleRio.Api
{
    public class SaveGiftTicketActivityEntryRequest
    {
        public List<PromotionGiftEntity> Request { get; set; }
        public List<RetailEntryEntity> RetailEntityList { get; set; }
        public string OperBranchId { get; set; }
    }
}
