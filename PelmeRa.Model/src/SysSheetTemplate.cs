using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 单据类型
    /// </summary>
    [Table("SysSheetTemplate")]
    [Desc("单据类型表")]
    public class SysSheetTemplate : Entity
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型"),PK()]
        public string SheetType { get; set; }

        /// <summary>
        /// 当前数量
        /// </summary>
        [Desc("当前数量")]
        public int SheetValue { get; set; }

        /// <summary>
        /// 单据名称
        /// </summary>
        [Desc("单据名称"),Title()]
        public string SheetName { get; set; }
    }
}
