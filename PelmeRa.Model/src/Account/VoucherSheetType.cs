/*
 * Lists sheet types for financial vouchers, each with an IsActive flag and a Sequence that orders
 * the rows. The display name is derived from SysSheetTemplate through alias c.
 */
using LanteTec.Model;
using System.Xml.Serialization;

namespace PelmeRa.Model.Account
{
    /// <summary>
    ///  财务凭证单据类型表
    /// </summary>
    [Table("VoucherSheetType")]
    [Desc("财务凭证单据类型表")]
    [OrderBy("Sequence")]
    [JoinTables(@" left join SysSheetTemplate c on c.SheetType = a.SheetType ")]
    public class VoucherSheetType : Entity
    {


        [PK]
        [Desc("单据类型编码")]
        public string SheetType { get; set; }

        [Desc("单据类型名称")]
        [Title()]
        [Derive("c.SheetName")]
        public string SheetTypeName { get; set; }


        [Desc("是否有效")]
        public string IsActive { get; set; }

        [Desc("顺序")]
        public int Sequence { get; set; }





    }
}
