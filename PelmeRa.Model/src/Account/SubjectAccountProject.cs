/*
 * Lists the accounting project types attached to a finance subject, ordered by Sequence. The type
 * name is read from AccountProjectType where its ProTypeId equals this row's ProId, and stays null
 * when no type matches.
 */
using LanteTec.Model;
using PelmeRa;
using PelmeRa.Model;

namespace PelmeRa.Model.Account
{
    [Desc("核算项目表")]
    [Table("SubjectAccountProject")]
    [JoinTables(@" left join AccountProjectType c on c.ProTypeId = a.ProId ")]
    public class SubjectAccountProject:Entity
    {
        // FlowId
        [PK]
        public int Id { get; set; }
        
        // 科目编码
        [Desc("科目编码")]
        public string SubjectId { get; set; }

        // 顺序
        [Desc("顺序")]
        public int Sequence { get; set; }

        // 核算项目类型编码
        [Desc("核算项目类型编码")]
        public string ProId { get; set; }

        // 核算项目类型名称
        [Desc("核算项目类型名称")]
        [Derive("c.ProTypeName")]
        public string ProName { get; set; }
    }
}
