/*
 * Maps table SysReportTotalCol, which holds the column settings of a report: header, visibility,
 * print flag, type and calculation expression. The join to SysReportSetUp finds the same report's
 * column whose code equals AreaColCode and takes its header as AreaColCodeName. Two Calc
 * properties turn the flags into checkbox markup.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Table("SysReportTotalCol"),Desc("报表设置信息")]
    [JoinTables(@" left join SysReportSetUp b on b.SysReportId = a.SysReportId and b.ColumnCode = a.AreaColCode
                   ")]
    public class SysReportTotalCol : Entity
    {
        [PK, Desc("流水号")]
        public double Id { get; set; }

        [Desc("报表编码")]
        public string SysReportId { get; set; }

        [Desc("列名")]
        public string ColumnCode { get; set; }

        [Desc("列描述")]
        public string ColumnDesc { get; set; }

        [Desc("列标题")]
        public string ColumnHeader { get; set; }

        [Desc("排列顺序"), CharBool]
        public bool DisplayFlag { get; set; }

        [Desc("打印标识"), CharBool]
        public bool PrintFlag { get; set; }

        [Desc("数据类型")]
        public string DbType { get; set; }

        [Desc("计算域")]
        public string AreaColCode { get; set; }

        [Desc("计算域名称"), Derive("b.ColumnHeader")]
        public string AreaColCodeName { get; set; }

        [Desc("计算表达式")]
        public string CalcExpr { get; set; }

        [Desc("计算表达式代码")]
        public string CalcExprCode { get; set; }

        /// <summary>
        /// A true DisplayFlag yields the " checked='checked' " attribute fragment and a false one
        /// yields an empty string, so the result can go straight into a checkbox tag.
        /// </summary>
        [Calc]
        public string IsVisibleChkStr { get { return DisplayFlag ? " checked='checked' " : ""; } }

        /// <summary>
        /// Works the same way as IsVisibleChkStr but reads PrintFlag.
        /// </summary>
        [Calc]
        public string IsPrintableChkStr { get { return PrintFlag ? " checked='checked' " : ""; } }
    }
}
