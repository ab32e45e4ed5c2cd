/*
 * Describes one system module, referenced by SysFunc.ModuleId, with a display name, an integer
 * sort order and a visibility flag.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 系统模块对象 
    /// </summary>
    [Desc("系统模块")]
    [Table("SysModule")]
    public class SysModule : Entity
    {
        #region property

        [PK]
        [Desc("模块编码")]
        public string Id { get; set; }

        [Title]
        [Desc("模块名称")]
        public string Name { get; set; }

        [Desc("序号")]
        public int Sort { get; set; }

        [Desc("是否显示")]
        public bool HiddenFlag { get; set; }

        #endregion

    }
}
