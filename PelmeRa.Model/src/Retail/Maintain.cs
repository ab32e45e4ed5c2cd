/*
 * Maps a repair sheet header to the Maintain table and its lines to MaintainEntry. The header's
 * name fields are filled from joined rows: the sheet template by type, the branch, the operators
 * who made and submitted the sheet, and the SheetFlag_Pm lookup. Rows come back newest OperDate
 * first. Details loads the entry rows whose SheetId matches the header's Id.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Retail
{
    /// <summary>
    /// Aliases here must match the Derive expressions below: z feeds TypeName, e feeds BranchName,
    /// b feeds OperName, f feeds SubmitOperName and y feeds SheetFlagName, while the header itself
    /// is a. Renaming an alias without changing its Derive breaks that field. Because the joins are
    /// left joins, a sheet whose code has no matching row is still returned, just without that
    /// name.
    /// </summary>
    [Table("Maintain")]
    [Desc("维修单")]
    [JoinTables("left join SysSheetTemplate z on z.SheetType = a.Type \r\n                   left join Branch e on e.Id = a.BranchId \r\n                   left join Operator b on b.Id = a.OperId \r\n                   left join Operator f on f.Id = a.SubmitOper \r\n                   left join Dict:SheetFlag_Pm y on y.Id = a.SheetFlag ")]
    [OrderBy(" a.OperDate desc ")]
    public class Maintain : Entity
    {

        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string TypeName { get; set; }

        [Desc("门店编码")]
        public string BranchId { get; set; }

        [Desc("门店名称")]
        [Derive("e.Name")]
        public string BranchName { get; set; }

        [Desc("顾客姓名")]
        public string VipName { get; set; }

        [Desc("顾客联系电话")]
        public string Tel { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }

        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        /// <summary>
        /// SubmitOper is joined under its own alias f, apart from OperId on b, so the maker and the
        /// submitter can be different operators, each with a name.
        /// </summary>
        [Desc("提交人")]
        public string SubmitOper { get; set; }

        [Desc("提交人")]
        [Derive("f.Name")]
        public string SubmitOperName { get; set; }

        [Desc("提交日期")]
        public DateTime SubmitDate { get; set; }

        [Desc("单据状态")]
        public string SheetFlag { get; set; }

        [Desc("单据状态")]
        [Derive("y.Name")]
        public string SheetFlagName { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// Child rows are linked by MaintainEntry.SheetId equal to this header's Id. The property
        /// has no setter, so entries are read through GetChildren and never assigned.
        /// </summary>
        [OneToMany("SheetId")]
        public List<MaintainEntry> Details
        {
            get
            {
                // The key passed is this property's own name.
                return GetChildren<MaintainEntry>("Details");
            }
        }
    }

    [Table("MaintainEntry")]
    [Desc("维修单子表")]
    public class MaintainEntry : Entity
    {
        /// <summary>
        /// FlowId keys each entry on its own; the link to the header is SheetId, which Details
        /// matches against Maintain.Id.
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public int Sequence { get; set; }

        /// <summary>
        /// 商品编号,维修类单据此字段为空
        /// </summary>
        [Desc("商品")]
        public string ItemId { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Desc("数量")]
        public double ActualQty { get; set; }

        /// <summary>
        /// 售价
        /// </summary>
        [Desc("售价")]
        public double ActualPrice { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt { get; set; }

        /// <summary>
        /// 维修描述
        /// </summary>
        [Desc("维修描述")]
        public string MaintainMemo { get; set; }

        /// <summary>
        /// 维修费
        /// </summary>
        [Desc("维修费")]
        public double MaintainAmt { get; set; }
    }
}
