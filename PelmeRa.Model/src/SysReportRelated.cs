using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 关联报表
    /// </summary>
    [DescAttribute("关联报表"), TableAttribute("SysReportRelated")]
    public class SysReportRelated : Entity
    {
        
        /// <summary>
        /// 主键
        /// </summary>
        [PK]
        public int Id { get; set; }

        /// <summary>
        /// A报表Id
        /// </summary>
        [DescAttribute("报表Id")]
        public string AReportId { get; set; }

        /// <summary>
        /// B报表Id
        /// </summary>
        [DescAttribute("报表Id")]
        public string BReportId { get; set; }
    }
}
