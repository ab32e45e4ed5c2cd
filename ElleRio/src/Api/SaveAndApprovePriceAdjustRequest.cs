/*
 * Pairs a price adjustment sheet with a list of item-branch entities.
 */
using System.Collections.Generic;
using ElleRio.BaseInfo;

namespace ElleRio.Api
{
    public class SaveAndApprovePriceAdjustRequest
    {
        public Sheet.PriceAdjust PriceAdjust { get; set; }
        public List<ItemBranchEntity> ItemBranchEntityList { get; set; }
    }
}
