/*
 * Links a finance subject to a sell way. The SellWay string is matched against DictTable.FlowId,
 * so it must hold a dictionary row's flow id, whose OptionName becomes SellWayName.
 */
using LanteTec.Model;
using PelmeRa;
using PelmeRa.Model;

namespace PelmeRa.Model.Account
{
    [Desc("科目销售方式关系表")]
    [Table("SubjectSellWay")]
    [JoinTables(@" left join DictTable c on c.FlowId = a.SellWay ")]
    public class SubjectSellWay:Entity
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
         public string SellWay { get; set; }

         // 销售方式名称
         [Desc("销售方式名称")]
         [Derive("c.OptionName")]
         public string SellWayName { get; set; }
    }
}
