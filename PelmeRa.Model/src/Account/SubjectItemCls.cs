/*
 * Links a finance subject to an item class under an integer FlowId key. The class name is read
 * from ItemCls where its Id equals ItemClsId, and is null when no class matches.
 */
using LanteTec.Model;
using PelmeRa;
using PelmeRa.Model;

namespace PelmeRa.Model.Account
{
    [Desc("科目商品类别关系表")]
    [Table("SubjectItemCls")]
    [JoinTables(@" left join ItemCls c on c.Id = a.ItemClsId ")]
    public class SubjectItemCls:Entity
    {
         // flowid
         [Desc("Id")]
         [PK]
         public int FlowId { get; set; }
        
         // 科目编码
         [Desc("科目编码")]
         public string SubjectId { get; set; }

         // 商品类别编码
         [Desc("商品类别编码")]
         public string ItemClsId { get; set; }

         // 商品类别名称
         [Desc("商品类别名称")]
         [Derive("c.Name")]
         public string ItemClsName { get; set; }
    }
}
