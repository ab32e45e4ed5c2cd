/*
 * Maps a supplier to a subject id, keyed by supplier id so each supplier has one row. The supplier
 * name is taken from supplier by left join.
 */
using LanteTec.Model;
using PelmeRa;
using PelmeRa.Model;

namespace PelmeRa.Model.Account
{
    [Desc("供应商-科目关系表")]
    [Table("SubjectSupplier")]
    [JoinTables(@" left join supplier c on c.Id = a.SupplierId ")]
    public class SubjectSupplier:Entity
    {
        //  供应商编码
        [Desc("供应商编码")]
        [PK]
        public string SupplierId { get; set; }

        // 供应商名称
        [Desc("供应商名称")]
        [Derive("c.Name")]
        public string SupplierName { get; set; }

        // 往来单位编码
        [Desc("往来单位编码")]
        public string SubjectId { get; set; }
    }
}
