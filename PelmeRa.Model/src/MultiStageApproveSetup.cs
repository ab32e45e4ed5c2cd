/*
 * Maps one stage of a multi-level approval setup for a branch and sheet type, with branch and
 * sheet names pulled in by left joins. The branch join matches only branches whose Property is not
 * 9, so for any other branch the name columns come back null. BranchNameSheetType glues the
 * bracketed, trimmed branch id and name to the sheet name, e.g. Id '01', Name 'Main', SheetName
 * 'Order' gives '[01Main]Order'.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 机构单据多级审核设置
    /// </summary>
    [Desc("机构单据多级审核设置表"), Table("MultiStageApproveSetup"), JoinTables(@" left join Branch b on b.Id=a.BranchId and b.Property<>9
                   left join SysSheetTemplate c on c.SheetType=a.SheetType ")]    
    public class MultiStageApproveSetup : Entity
    {
        /// <summary>
        /// Rows are keyed by this flow number alone.
        /// </summary>
        [PK()]
        public double FlowId { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称"),Derive("b.Name")]
        public string BranchName { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string SheetType { get; set; }
        /// <summary>
        /// 单据名称
        /// </summary>
        [Desc("单据名称"),Derive("c.SheetName")]
        public string SheetName { get; set; }
        /// <summary>
        /// 阶段序号
        /// </summary>
        [Desc("阶段序号")]
        public string StageId { get; set; }
        /// <summary>
        /// 阶段名称
        /// </summary>
        [Desc("阶段名称")]
        public string StageName { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [Desc("类型")]
        public string Type { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        [Desc("编码")]
        public string Code { get; set; }
        /// <summary>
        /// 机构名称+单据类型
        /// </summary>
        [Desc("机构名称+单据类型"), Derive("'['+rtrim(b.Id)+rtrim(b.Name)+']'+rtrim(c.SheetName)")]
        public string BranchNameSheetType { get; set; }
    }
}
