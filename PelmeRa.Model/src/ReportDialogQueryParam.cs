using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 弹出窗体查询参数
    /// </summary>
    [Table("ReportDialogQueryParam")]
    [Desc("弹出窗体查询参数")]
    public class ReportDialogQueryParam : Entity
    {
        /// <summary>
        /// 对应tag_id
        /// </summary>
        [PK]
        [Desc("Id")]
        public int Id { get; set; }

        /// <summary>
        /// 对应tag_key
        /// </summary>
        [Desc("参数名称")]
        public string ParamName { get; set; }

        /// <summary>
        /// 对应tag_value
        /// </summary>
        [Desc("参数值")]
        public string ParamValue { get; set; }

        /// <summary>
        /// 对应tag_mid
        /// </summary>
        [Desc("窗体Id")]
        public int DialogId { get; set; }

        /// <summary>
        /// 报表Id
        /// </summary>
        [Desc("报表Id")]
        public int RptId { get; set; }

        /// <summary>
        /// 控件配置Id
        /// </summary>
        [Desc("控件配置Id")]
        public int FilterControlId { get; set; }
    }
}
