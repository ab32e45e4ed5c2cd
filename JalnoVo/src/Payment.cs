/*
 * Describes one payment way with its display, ordering, cash box, repeat, rounding and integral
 * settings.
 */
namespace JalnoVo
{
    public class Payment
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string IsshowNo { get; set; }

        public string keyName { get; set; }

        public string PosFlag { get; set; }

        /// <summary>
        /// Flag, Memo and ExchangeRate are public fields, not properties, so property-only
        /// reflection or binding does not see them.
        /// </summary>
        public string Flag;

        public string Memo;

        /// <summary>
        /// OrderNum is the only int on this type.
        /// </summary>
        public int OrderNum { get; set; }

        public string CashBoxFlag { get; set; }

        public double ExchangeRate;

        public string RepeatFlag { get; set; }

        public string RepeatItemFlag { get; set; }

        public string RoundFlag { get; set; }

        public string VipIntegralFlag { get; set; }
    }
}
