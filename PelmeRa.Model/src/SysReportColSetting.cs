/*
 * Holds one user's saved settings for a report grid column: width, title, order, visibility,
 * printing, freezing, and the UserId, SearchType and Scope it applies to. The join to
 * SysReportSetup as b matches on report id and column code and gives the defaults. DefWidth is
 * b.Width with 'px' removed, so "120px" becomes 120. DefTitle comes from ColumnHeader and
 * DefDisplayIndex from SortNo. Three ChkStr properties turn the boolean flags into an HTML checked
 * attribute for rendering checkboxes.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 报表列配置
    /// </summary>
    [DescAttribute("列配置信息"), TableAttribute("SysReportColSetting")]
    [JoinTables("  left join SysReportSetup b \r\n                                    on a.SysReportId=b.SysReportId and a.ColName=b.ColumnCode ")]
    public class SysReportColSetting : Entity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [PK]
        public int Id { get; set; }

        /// <summary>
        /// 报表Id
        /// </summary>
        [DescAttribute("报表Id")]
        public string SysReportId { get; set; }

        /// <summary>
        /// 视图编号
        /// </summary>
        [DescAttribute("视图编号")]
        public int ViewId { get; set; }

        /// <summary>
        /// Grid名称
        /// </summary>
        [DescAttribute("GridName名称")]
        public string GridName { get; set; }

        /// <summary>
        /// 列名
        /// </summary>
        [DescAttribute("列名")]
        public string ColName { get; set; }

        /// <summary>
        /// 是否可见
        /// </summary>
        [DescAttribute("是否可见")]
        public bool IsVisible { get; set; }

        /// <summary>
        /// 是否打印
        /// </summary>
        [DescAttribute("是否打印")]
        public bool IsPrintable { get; set; }

        /// <summary>
        /// 列宽
        /// </summary>
        [DescAttribute("列宽")]
        public int Width { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [DescAttribute("标题")]
        public string Title { get; set; }

        /// <summary>
        /// 显示顺序号
        /// </summary>
        [DescAttribute("显示顺序号")]
        public int DisplayIndex { get; set; }

        /// <summary>
        /// 机构Id
        /// </summary>
        [DescAttribute("机构Id")]
        public string BranchRegionId { get; set; }

        

        /// <summary>
        /// 是否冻结
        /// </summary>
        [DescAttribute("是否冻结")]
        public bool IsFrozen { get; set; }



        /// <summary>
        /// Computed from IsVisible on every read: " checked='checked' " when true and an empty
        /// string when false. The spaces on both sides let the text sit between other attributes in
        /// markup.
        /// </summary>
        [CalcAttribute]
        public string IsVisibleChkStr
        {
            get
            {
                return IsVisible ? " checked='checked' " : "";
            }
        }


        /// <summary>
        /// Same pattern as IsVisibleChkStr, driven by IsPrintable, so the print checkbox renders as
        /// checked only when the column is set to print.
        /// </summary>
        [CalcAttribute]
        public string IsPrintableChkStr
        {
            get
            {
                return IsPrintable ? " checked='checked' " : "";
            }
        }

        /// <summary>
        /// Same pattern again for IsFrozen. All three ChkStr properties have no setter and change
        /// only when their flag changes.
        /// </summary>
        [CalcAttribute]
        public string IsFrozenChkStr
        {
            get
            {
                return IsFrozen ? " checked='checked' " : "";
            }
        }

        /// <summary>
        /// 列宽
        /// </summary>
        [DescAttribute("初始宽度"), Derive("Replace(b.Width,'px','')")]
        public int DefWidth { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [DescAttribute("项目名称"), Derive("b.ColumnHeader")]
        public string DefTitle { get; set; }

        /// <summary>
        /// 显示顺序号
        /// </summary>
        [DescAttribute("初始显示顺序"), Derive("b.SortNo")]
        public int DefDisplayIndex { get; set; }

        /// <summary>
        /// 是否可计算
        /// </summary>
        [OnlyInfo]
        public bool IsCalc { get; set; }

        /// <summary>
        /// 用户代码
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 查看类型
        /// </summary>
        public string SearchType { get; set; }

        /// <summary>
        /// 机构区域识别码
        /// </summary>
        public string Scope { get; set; }
    }
}
