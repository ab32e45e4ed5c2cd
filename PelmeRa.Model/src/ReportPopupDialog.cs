using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 弹出窗实体
    /// </summary>
    [Table("ReportPopupDialog")]
    [Desc("弹出窗信息")]
    [OrderBy("DialogName")]
    public class ReportPopupDialog :Entity
    {
        /// <summary>
        /// 对应tag_id
        /// </summary>
        [PK]
        [Desc("Id")]
        public int Id { get; set; }

        /// <summary>
        /// 对应n_name
        /// </summary>
        [Title]
        [Desc("窗体名称")]
        public string DialogName { get; set; }

        /// <summary>
        /// 对应n_cmd
        /// </summary>
        [Desc("类型名称")]
        public string Url { get; set; }

        /// <summary>
        /// 对应n_iw
        /// </summary>
        [Desc("窗体宽度")]
        public int Width { get; set; }

        /// <summary>
        /// 对应n_ih
        /// </summary>
        [Desc("窗体高度")]
        public int Height { get; set; }
    }
}
