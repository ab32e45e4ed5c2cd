/*
 * Holds one query-condition row of a report, linked to its report by SysReportId, with parameter
 * name, type, default value, mapping SQL and display order.
 */
using LanteTec.Model;

namespace PelmeRa.Model.NewReport
{
    [Desc("条件配置信息")]
    [Table("SysReportCondi")]
    public class SysReportCondi : Entity
    {
        [PK]
        public int Id { get; set; }

        public string SysReportId { get; set; }

        public string ParamName { get; set; }

        public string ParamDesc { get; set; }

        public string ParamType { get; set; }

        public string ParamInfo { get; set; }

        public string DefaultValue { get; set; }

        public string MapSql { get; set; }

        [CharBool()]
        public bool IsVisible { get; set; }

        /// <summary>
        /// Has only a getter computed from IsVisible: the checked attribute text for an HTML
        /// checkbox when IsVisible is true, an empty string otherwise, so it can go straight into
        /// an input tag.
        /// </summary>
        [Calc()]
        public string IsVisibleChkStr
        {
            get
            {
                if (!IsVisible)
                    return "";
                else
                    return " checked='checked' ";
            }
        }

        public int DisplayIndex { get; set; }

        public bool IsFilterField { get; set; }

        /// <summary>
        /// 设置，如：可以配置为分级机构选择，区域选择等等
        /// </summary>
        public string BranchRegionId { get; set; }

        public string Validators { get; set; }
    }
    
}
