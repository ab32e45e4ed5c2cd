using LanteTec.Model;

namespace PelmeRa.Model.Report
{
    /// <summary>
    ///     列名称映射
    /// </summary>
    [Table("ReportColTitleDict")]
    [Desc("列名称映射")]
    public class ReportColTitleDict : Entity
    {
        /// <summary>
        ///     列名称
        /// </summary>
        [PK]
        [Desc("列名称")]
        public string ColName { get; set; }

        /// <summary>
        ///     列标题
        /// </summary>
        [Desc("列标题")]
        public string ColTitle { get; set; }
    }
}
