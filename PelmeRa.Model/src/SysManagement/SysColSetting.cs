/*
 * Stores one grid column's layout on a page: order, visibility, title, width, print and frozen
 * flags, with UserId marking whose layout it is. The Def fields keep the initial width, title and
 * order beside the current values.
 */
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    /// <summary>
    /// 列配置信息
    /// </summary>
    [Desc("列配置信息")]
    [Table("SysColSetting")]
    public class SysColSetting : Entity
    {
        [PK]
        [Derive("Id")]
        public string Id { set; get; }
        [Desc("页面完整类名")]
        public string PageClassName { set; get; }
        [Desc("GridName名称")]
        public string GridName { set; get; }
        [Desc("显示顺序号")]
        public int DisplayIndex { set; get; }
        [Desc("是否可见")]
        public bool IsVisible { set; get; }
        [Desc("标题")]
        public string Title { set; get; }
        [Desc("列宽")]
        public int Width { set; get; }
        [Desc("列名")]
        public string ColName { set; get; }
        [Desc("初始宽度")]
        public int DefWidth { set; get; }
        [Desc("项目名称")]
        public string DefTitle { set; get; }
        [Desc("初始显示顺序")]
        public int DefDisplayIndex { set; get; }
        [Desc("是否打印")]
        public bool IsPrintable { set; get; }
        /// <summary>
        /// Marked OnlyInfo, unlike the other flags, and carries no Desc.
        /// </summary>
        [OnlyInfo]
        public bool IsCalc { set; get; }

        [Desc("是否冻结")]
        public bool IsFrozen { set; get; }

        /// <summary>
        /// Together with PageClassName, GridName and ColName, ties a row to one user's setting for
        /// one column.
        /// </summary>
        public string UserId { set; get; }

    }
}
