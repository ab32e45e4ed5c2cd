/*
 * Stores the visibility of one named item on a page, keyed by Id. PageClassName holds the page's
 * full class name and Title holds the item name.
 */
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    /// <summary>
    /// 列配置信息
    /// </summary>
    [Desc("列配置信息")]
    [Table("SysFormItemSetting")]
    public class SysFormItemSetting : Entity
    {
        [PK]
        [Derive("Id")]
        public string Id { set; get; }
        [Desc("页面完整类名")]
        public string PageClassName { set; get; }
        [Desc("名称")]
        public string Title { set; get; }
        [Desc("是否可见")]
        public bool IsVisible { set; get; }
    }
}
