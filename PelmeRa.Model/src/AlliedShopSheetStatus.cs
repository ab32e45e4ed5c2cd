/*
 * Maps one status row per allied-shop sheet, keyed by SheetId, holding the sheet's type, branch,
 * shop, receive/pay direction, amount, paid amount, pay status and dates. Joins on operator,
 * branch, sheet template and the RPFlag dictionary supply the display names. Rows are limited by
 * the BranchId user filter and listed newest OperDate first.
 */
using System;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// Alias b joins the salesman's Operator row, and z matches the template on SheetType rather
    /// than on a Type column.
    /// </summary>
    [Desc( "加盟商单据状态表" )]
    [Table( "AlliedShopSheetStatus" )]
    [UserFilter( "a.BranchId" )]
    [JoinTables(
    @" left join Operator b on b.Id = a.SalesMan 
                   left join Branch d on d.Id = a.AlliedShopId 
                   left join Branch e on e.Id = a.BranchId 
                   left join SysSheetTemplate z on z.SheetType = a.SheetType 
                   left join Dict:RPFlag r on r.Id = a.RPFlag " )]
    [OrderBy( " a.OperDate desc " )]
    public class AlliedShopSheetStatus : Entity
    {
        [Desc( "单据编号" )]
        [PK]
        public String SheetId { get; set; }

        [Desc( "单据类型" )]
        public String SheetType { get; set; }

        [Desc( "单据类型" )]
        [Derive( "z.SheetName" )]
        public String SheetTypeName { get; set; }

        [Desc( "机构编码" )]
        public String BranchId { get; set; }

        [Desc( "机构名称" )]
        [Derive( "e.Name" )]
        public String BranchName { get; set; }

        [Desc( "制单日期" )]
        public DateTime OperDate { get; set; }

        [Desc( "加盟商编码" )]
        public String AlliedShopId { get; set; }

        [Desc( "加盟商" )]
        [Derive( "d.Name" )]
        public String AlliedShopName { get; set; }

        [Desc( "收付标志" )]
        public Int32 RPFlag { get; set; }

        /// <summary>
        /// Takes the label of RPFlag from the RPFlag dictionary.
        /// </summary>
        [Desc( "收付标志" )]
        [Derive( "r.Name" )]
        public String RPFlagName { get; set; }

        [Desc( "单据金额" )]
        public Double SheetAmt { get; set; }

        /// <summary>
        /// SheetAmt, PaidAmt and PayStatus are stored independently; nothing in this type derives
        /// the status from the amounts.
        /// </summary>
        [Desc( "已付金额" )]
        public Double PaidAmt { get; set; }

        [Desc( "付款状态" )]
        public String PayStatus { get; set; }

        [Desc( "付款日期" )]
        public DateTime PayDate { get; set; }

        [Desc( "折扣" )]
        public Double Discount { get; set; }

        [Desc( "业务员" )]
        public String SalesMan { get; set; }

        [Desc( "备注" )]
        public String Memo { get; set; }

        [Desc( "原单备注" )]
        public String SheetMemo { get; set; }
    }
}
