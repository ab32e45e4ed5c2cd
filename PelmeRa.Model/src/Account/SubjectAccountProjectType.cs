/*
 * Holds accounting project types as id and name pairs, with the name marked as the row's title.
 */
using LanteTec.Model;
using PelmeRa;
using PelmeRa.Model;

namespace PelmeRa.Model.Account
{
    [Desc("结算项目类型表")]
    [Table("SubjectAccountProjectType")]
    public class SubjectAccountProjectType:Entity
    {
         [Desc("类型编码")]
         [PK]
         public string ProTypeId { get; set; }
         [Desc("类型名称")]
         [Title]
         public string ProTypeName { get; set; }        
    }
}
