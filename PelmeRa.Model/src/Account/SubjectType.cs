/*
 * Lists subject types with an integer id, a title name, a text active flag and a Sequence for
 * ordering.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Account
{
    [Desc("科目类型表")]
    [Table("SubjectType")]
    public class SubjectType:Entity
    {
         [Desc("科目类型编码")]
         [PK]
         public int Id { get; set; }

         [Desc("科目类型名称")]
         [Title]
         public string SubTypeName { get; set; }

         [Desc("是否启用")]
         public string IsActive { get; set; }

         [Desc("顺序")]
         public int Sequence { get; set; }
        
    }
}
