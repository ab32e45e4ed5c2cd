/*
 * Links a finance subject to a bank account id, one row per pair under its own integer FlowId key,
 * with no joined names.
 */
using LanteTec.Model;
using PelmeRa;
using PelmeRa.Model;

namespace PelmeRa.Model.Account
{
    [Desc("科目商品类别关系表")]
    [Table("SubjectBankAccount")]
    public class SubjectBankAccount:Entity
    {
         // flowid
         [Desc("Id")]
         [PK]
         public int FlowId { get; set; }
        
         // 科目编码
         [Desc("科目编码")]
         public string SubjectId { get; set; }

         // 银行账号
         [Desc("银行账号")]
         public string BankId { get; set; }
    }
}
