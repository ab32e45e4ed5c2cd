/*
 * Holds a certificate sheet ID with a sheet amount, a count and an amount; the ID and the count
 * are fields.
 */
using System;

namespace JalnoVo
{
    public class PromotionCertificate
    {
        public String GiftCertificateSheetId;
        public Double GiftSheetAmount { get; set; }

        public int GiftCertificateCount;
        public Double GiftAmount { get; set; }
    }
}
