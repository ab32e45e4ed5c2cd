/*
 * Carries one VIP class definition as a data contract: its flags, its discount, deposit and fee
 * amounts, its time window, and its list of per-category or per-brand discounts. The nested
 * VipClsDiscountList is serialized with the class, so a class and its discount rows travel as one
 * object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class VipClsEntity
    {
        [DataMember]
        public string VipClsId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string IntegralFlag { get; set; }
        [DataMember]
        public string VipClsCardFlag { get; set; }
        [DataMember]
        public string SavingFlag { get; set; }
        [DataMember]
        public string PreferentialFlag { get; set; }
        /// <summary>
        /// Discount is a class-wide double, and VipClsDiscountList holds separate per-category or
        /// per-brand rows, each with its own Discount value.
        /// </summary>
        [DataMember]
        public double Discount { get; set; }
        [DataMember]
        public double Deposit { get; set; }
        [DataMember] 
        public string PreferentialType { get; set; }
        [DataMember]
        public string PriceType { get; set; }
        [DataMember]
        public string SuperBranchGrantFlag { get; set; }
        [DataMember]
        public string IntegralCondition { get; set; }
        [DataMember]
        public string ReturnCardFlag { get; set; }
        [DataMember]
        public string DiscountType { get; set; }
        [DataMember]       
        public string Func { get; set; }
        [DataMember]
        public string IsPosOpenCard { get; set; }
        [DataMember]
        public string SuperItemClsGrantFlag { get; set; }
        /// <summary>
        /// BeginTime and EndTime are strings, so comparing them gives the right order only when
        /// both use the same fixed-width format.
        /// </summary>
        [DataMember]
        public string BeginTime { get; set; }
        [DataMember]
        public string EndTime { get; set; }
        [DataMember]
        public string PaidFlag { get; set; }
        [DataMember]
        public double VipFee { get; set; }
        /// <summary>
        /// Validity is an int and defaults to 0 when not supplied.
        /// </summary>
        [DataMember]
        public int Validity { get; set; }
        /// <summary>
        /// MaxConsAmt, VipFee and ShoppingRebateAmt are doubles that default to 0 when missing.
        /// </summary>
        [DataMember]
        public double MaxConsAmt { get; set; }
        [DataMember]
        public string ShoppingRebateFlag { get; set; }
        [DataMember]
        public double ShoppingRebateAmt { get; set; }
        /// <summary>
        /// No list is created here, so VipClsDiscountList is null until it is assigned or filled by
        /// deserialization.
        /// </summary>
        [DataMember]
        public List<VipClsDiscountEntity> VipClsDiscountList { get; set; }
    }
}
