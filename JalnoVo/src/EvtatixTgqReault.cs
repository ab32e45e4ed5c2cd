/*
 * Holds one coupon record with no logic: code, state, prices, dates, card, store and goods fields.
 * The Serializable attribute lets .NET runtime serialization carry it.
 */
using System;

namespace JalnoVo
{
    [Serializable]
    public class EvtatixTgqReault
    {
        public string cBill_C { get; set; }
        public string couponCode { get; set; }
        public DateTime dbusiness { get; set; }
        public string couponDesc { get; set; }
        /// <summary>
        /// The coupon amounts here are decimal, while stockQty further down is double.
        /// </summary>
        public decimal couponPrice { get; set; }
        public decimal couponDiscountPrice { get; set; }
        public decimal disamount { get; set; }
        public string couponState { get; set; }
        public string couponName { get; set; }
        public string expireDate { get; set; }
        /// <summary>
        /// expireDate above holds the same date as a string. Both are independent auto-properties,
        /// so setting one never updates the other.
        /// </summary>
        public DateTime expireDate1 { get; set; }
        public string buyingDate { get; set; }
        /// <summary>
        /// Same string and DateTime pairing as expireDate, and the two are kept apart in the same
        /// way.
        /// </summary>
        public DateTime buyingDate1 { get; set; }
        public string usingDate { get; set; }
        /// <summary>
        /// Same pairing again. A DateTime left unset reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime usingDate1 { get; set; }
        public string couponType { get; set; }
        public string operid { get; set; }
        public string other2 { get; set; }
        public int couponNum { get; set; }
        public string couponAllCode { get; set; }
        public string cardNumber { get; set; }
        public string exchangeSource { get; set; }
        public string storeId { get; set; }
        public string worker { get; set; }
        public string goodsName{ get; set; }
        public string goodsUpc{ get; set; }
        public double stockQty{ get; set; }
        public string userId{ get; set; }
        

    }
}
