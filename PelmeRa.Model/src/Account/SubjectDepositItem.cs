/*
 * Links a finance subject to a deposit item under an integer FlowId key. DepositItemName is read
 * from DepositItem where its Id equals DepositItemId, and stays null when no such item exists.
 */
using LanteTec.Model;
using PelmeRa;
using PelmeRa.Model;

namespace PelmeRa.Model.Account
{
    [Desc("科目存款项目关系表")]
    [Table("SubjectDepositItem")]
    [JoinTables(@" left join DepositItem c on c.Id = a.DepositItemId ")]
    public class SubjectDepositItem:Entity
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
         public string DepositItemId { get; set; }

         // 银行账号
         [Desc("银行账号")]
         [Derive("c.Name")]
         public string DepositItemName { get; set; }
    }
}
