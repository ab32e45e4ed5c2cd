/*
 * Describes one function, or menu item, belonging to a module. The module name comes from the
 * SysModule join. The Func* fields hold the button grant, caption, URL and sort key.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 系统功能项对象 
    /// </summary>
    [Desc("系统功能项")]
    [Table("SysFunc")]
    [Join("SysModule", "module", "a.ModuleId = module.Id")]
    public class SysFunc : Entity
    {
        #region property

        [PK]
        [Desc("功能项编号")]
        public string Id { get; set; }

        [Title]
        [Desc("功能项名称")]
        public string Name { get; set; }

        [Desc("所属模块")]
        public string ModuleId { get; set; }

        [Desc("所属模块名称")]
        [Derive("module.Name")]
        public string ModuleName { get; set; }

        [Desc("功能项描述")]
        public string Memo { get; set; }

        [Desc("功能按钮授权")]
        public string FuncGrant { get; set; }

        [Desc("功能按钮标题")]
        public string FuncCaption { get; set; }

        [Desc("功能点Url")]
        public string FuncUrl { get; set; }

        /// <summary>
        /// null-非报表，-1-普通报表，否则为嵌套报表父id
        /// </summary>
        [Desc("null非报表 -1普通报表 否则嵌套报表父Id")]
        public string GroupFlag { get; set; }

        /// <summary>
        /// Stored as a string, so ordering by it is textual: "10" sorts before "9".
        /// </summary>
        [Desc("功能点排序")]
        public string FuncSort { get; set; }

        [Desc("功能组编号")]
        public string FuncGroupId { get; set; }

        [Desc("是否为自定报表")]
        public string IsCustom { get; set; }
        #endregion
    }
}
