/*
 * Maps a customer to a subject id. The customer id is the key, so a customer has one row, and the
 * customer name comes from Customer by left join.
 */
using LanteTec.Model;
using PelmeRa;
using PelmeRa.Model;

namespace PelmeRa.Model.Account
{
    [Desc("客户-科目关系表")]
    [Table("SubjectCustomer")]
    [JoinTables(@" left join Customer c on c.Id = a.CustomerId ")]
    public class SubjectCustomer:Entity
    {
        //  客户编码
        [Desc("客户编码")]
        [PK]
        public string CustomerId { get; set; }

        // 客户名称
        [Desc("客户名称")]
        [Derive("c.Name")]
        public string CustomerName { get; set; }

        // 往来单位编码
        [Desc("往来单位编码")]
        public string SubjectId { get; set; }
    }
}
