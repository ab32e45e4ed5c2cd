/*
 * Configures accounting-voucher output for each sheet type. The header holds the summary rule, the
 * voucher word and the single-voucher-number flag. Each entry line gives a subject, direction,
 * amount type and tax type, and links to the header through its SheetType. The entry's subject
 * name comes from SubjectFinance, joined as alias c.
 */
using System.Collections.Generic;
using LanteTec.Model;
using System.Xml.Serialization;

namespace PelmeRa.Model.Account
{
    [Table("VoucherSheetConfig")]
    [Desc("单据凭证配置表")]
    [JoinTables(@" left join SysSheetTemplate v on v.SheetType = a.Id ")]
    public class VoucherSheetConfig : Entity
    {

        [PK]
        [Desc("Id")]
        public string Id { get; set; }
        [Desc("单据名称")]
        [Derive("v.SheetName")]
        public string SheetTypeName { get; set; }

        [Desc("摘要规则")]
        public string VoucherSummary { get; set; }

        [Desc("凭证摘要规则")]
        public  string VoucherSummaryDesc { get; set; }

        [Desc("凭证字")]
        public string VoucherType { get; set; }

        [Desc("只产生一张凭证号")]
        public string IsAllToOneCode { get; set; }


        [OneToMany("SheetType")]
        public List<VoucherSheetConfigEntry> Entities
        {
            // Unlike the read-only child lists in the other files, this one has a setter that
            // hands a replacement list to SetChildren under the same key.
            get { return GetChildren<VoucherSheetConfigEntry>("Entities"); }
            set { SetChildren("Entities", value); }
        }










    }

    [Table("VoucherSheetConfigEntry")]
    [Desc("单据凭证配置子表")]
    [JoinTables(@" left join SubjectFinance c on c.Id = a.VoucherSubjectId ")]
    public class VoucherSheetConfigEntry : Entity
    {


        [PK]
        [Desc("FlowId")]
        public int FlowId { get; set; }

        [Desc("单据类型")]
        public string SheetType { get; set; }

        [Desc("第N行")]
        public int Sequence { get; set; }

    
        [Desc("科目编码")]
        public string VoucherSubjectId { get; set; }


        [Desc("科目名称")]
        [Derive("c.SubName")]
        public string VoucherSubjectName { get; set; }


        [Desc("借贷方向")]
        public string Direction { get; set; }

        [Desc("金额类型")]
        public string MoneyType { get; set; }

        [Desc("税类型")]
        public string TaxType { get; set; }




    }



}
