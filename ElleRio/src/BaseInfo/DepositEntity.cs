using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// 订金表
    /// </summary>
    [DataContract]
    public class DepositEntity
    {
        /// <summary>
        /// 订金流水号
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// 订金业务唯一性字符串(由每个门店不同的卡机号+卡机流水表当中的SheetNo 更新后的编码保存)
        /// </summary>
        [DataMember]
        public string UniquenessStr { get; set; }
        /// <summary>
        /// 订金类型 0 正常 1 退货
        /// </summary>
        [DataMember]
        public string Type { get; set; }
        /// <summary>
        /// 门店编码
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        [DataMember]
        public string VipId { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public double Amount { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        [DataMember]
        public string OperId { get; set; }
        /// <summary>
        /// 操作日期
        /// </summary>
        [DataMember]
        public string Operdate { get; set; }
        /// <summary>
        /// 凭证编号
        /// </summary>
        [DataMember]
        public string VoucherId { get; set; }
        /// <summary>
        /// 转标志位
        /// </summary>
        [DataMember]
        public string TransFlag { get; set; }

        /// <summary>
        /// The lines of this deposit. Each line repeats this deposit's UniquenessStr in
        /// DepositUniquenessStr, so both must stay equal when lines are built or copied. A deposit
        /// sent without this list arrives with null here, not an empty list, so readers must check
        /// for null before looping.
        /// </summary>
        [DataMember]
        public List<DepositDialEntity> DepositEntryList { get; set; }

    }
}
