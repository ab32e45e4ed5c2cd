/*
 * Stores tax rates under an integer key, held as decimal rather than double.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Account
{
    [Desc("税科目表")]
    [Table("SubjectTax")]
    public class SubjectTax:Entity
    {
        [Desc("Id")]
        [PK]
        public int Id { get; set; }
        [Desc("税率")]
        public decimal TaxRate { get; set; }
    }
}
