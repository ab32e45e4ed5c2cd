/*
 * Links a finance subject to a payment way under an integer FlowId key. PayWayName comes from
 * Payment where its Id equals PayWay, and is null when none matches.
 */
using LanteTec.Model;
using PelmeRa;
using PelmeRa.Model;

namespace PelmeRa.Model.Account
{
    [Desc("科目付款方式关系表")]
    [Table("SubjectPayWay")]
    [JoinTables(@" left join Payment c on c.Id = a.PayWay ")]
    public class SubjectPayWay:Entity
    {
         // flowid
         [Desc("Id")]
         [PK]
         public int FlowId { get; set; }
        
         // 科目编码
         [Desc("科目编码")]
         public string SubjectId { get; set; }

         // 付款方式
         [Desc("付款方式")]
         public string PayWay { get; set; }

         // 付款方式名称
         [Desc("付款方式名称")]
         [Derive("c.Name")]
         public string PayWayName { get; set; }
    }
}
