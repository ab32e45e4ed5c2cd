/*
 * Maps a supplier id key to a subject id, with no joined names or child rows.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Account
{
    [Desc("供应商科目表")]
    [Table("SupplierSubject")]
    public class SupplierSubject:Entity
    {
        // 供应商编码
        [PK]
        [Desc("供应商编码")]
        public string SupplierId { get; set; }

        // 科目编码
        [Desc("科目编码")]
        public string SubjectId { get; set; }
    }
}
