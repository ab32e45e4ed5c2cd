/*
 * Holds one gift certificate for printing. GiftId is a field, and the dates are strings.
 */
namespace JalnoVo
{
    public class PrintGiftCertificateInfo
    {
        public string GiftId;
        public string GiftBeginDate { get; set; }
        public string GiftEndDate { get; set; }
        public string Memo { get; set; }
        public string Name { get; set; }
    }
}
