/*
 * Holds one line of a voucher template, identified by its Sequence within a ConfigType. A line
 * carries the voucher word, the summary rule, the subject code, the debit or credit direction, and
 * which amount and tax type it takes. There are no joins or derived members, so ConfigTypeName is
 * stored in the row itself.
 */
using System;
using LanteTec.Model;
using System.Xml.Serialization;

namespace PelmeRa.Model.Account
{
    [Table("VoucherConfig")]
    [Desc("凭证配置表")]
    public class VoucherConfig : Entity
    {

        [PK]
        [Desc("Id")]
        public int Id { get; set; }

   
        [Desc("第N行")]
        public int Sequence { get;  set; }

        [Desc("业务类型")]
        public string ConfigType { get; set; }

        [Desc("业务类型名称")]
        public string ConfigTypeName { get; set; }

        [Desc("凭证摘要规则")]
        public string VoucherSummary { get; set; }

        [Desc("凭证字")]
        public string VoucherType { get; set; }


        [Desc("科目编码")]
        public string VoucherSubjectId { get; set; }
         
        [Desc("借贷方向")]
        public string Direction { get; set; }

        [Desc("金额类型")]
        public string MoneyType { get; set; }

        [Desc("税类型")]
        public string TaxType { get; set; }

        [Desc("创建人")]
        public string CreateById { get; set; }

        [Desc("创建时间")]
        public DateTime CreateDate { get; set; }





    }
}
