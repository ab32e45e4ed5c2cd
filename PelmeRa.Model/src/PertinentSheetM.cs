/*
 * Describes one related sheet: its id, type, name and master table, its parent sheet id, its
 * approval state as text, and level and sequence numbers. It carries no Table or PK attribute.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Desc("相关单据表")]
    public class PertinentSheetM : Entity
    {
        [Desc("单据Id")]
        public string SheetId { get; set; }

        [Desc("单据类型")]
        public string SheetType { get; set; }

        [Desc("单据名称")]
        public string SheetName { get; set; }

        [Desc("表名称")]
        public string MasterTableName { get; set; }

        [Desc("父级单据Id")]
        public string ParentSheetId { get; set; }

        [Desc("审核状态")]
        public string ApproveFlag { get; set; }

        [Desc("级别")]
        public int Typelevel { get; set; }

        [Desc("序列")]
        public int Sequence { get; set; }
    }
}
