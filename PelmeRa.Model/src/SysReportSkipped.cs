using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 报表参数对接表
    /// </summary>
    [DescAttribute("报表参数对接表"), TableAttribute("SysReportSkipped")]
    public class SysReportSkipped : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [DescAttribute("流水号")]
        public double Id { get; set; }


        /// <summary>
        /// A报表编号
        /// </summary>
        [DescAttribute("A报表编号")]
        public string AReportId { get; set; }

        /// <summary>
        /// B报表编号
        /// </summary>
        [DescAttribute("B报表编号")]
        public string BReportIds { get; set; }
    }
}
