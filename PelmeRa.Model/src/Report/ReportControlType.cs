/*
 * Maps a report control type as a string Id key plus a display name.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Report
{
    [Table("ReportControlType")]
    [Desc("报表控件类型")]
    public class ReportControlType : Entity
    {
        /// <summary>
        /// 报表控件编码
        /// </summary>
        [Desc("报表控件编码")]
        [PK()]
        public string Id { get; set; }

        /// <summary>
        /// 报表控件名称
        /// </summary>
        [Desc("报表控件名称")]
        public string Name { get; set; }
    }
}
