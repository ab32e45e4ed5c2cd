/*
 * Maps table PromotionDay; SheetId is the key, so each sheet holds one Day string.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Table("PromotionDay")]
    [Desc("促销日表")]
    public class PromotionDay : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string SheetId { get; set; }

        [Desc("促销日")]
        public string Day { get; set; }
    }
}
