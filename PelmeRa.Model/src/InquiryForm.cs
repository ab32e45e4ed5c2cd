/*
 * Describes the header of a purchase inquiry sheet: plain properties for the columns of the
 * InquiryForm table, and name properties whose Derive strings are SQL expressions over the joins
 * declared in JoinTables. In that SQL the header row is alias a. Aliases b, c and f are operator
 * lookups for creator, salesman and approver, d is the supplier, e the creating branch, z and x
 * the sheet-type and sale-way dictionaries, and m the current approval step. Each Derive string
 * names one of these aliases, so renaming an alias means editing every Derive that uses it. Line
 * items come through Details, tied to the header by SheetId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    // The m subquery looks for an active template (StatusFlag '1') for this sheet's Type, at the
    // step whose SeqNum equals StageId. The branch is taken from OperBranchId: its ParentId when
    // that branch's Property is '9', otherwise its own Id. For example, a sheet made in branch
    // 0203 with Property '9' and ParentId 02 uses the template set up for 02. StageName below
    // reads '已审核' once ApproveFlag is 1, and otherwise m's step name, which is null when no row
    // matches. Rows sort by OperDate, newest first.
    [Table("InquiryForm")]
    [Desc("询价单主表")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.SalesMan 
                   left join Supplier d on d.Id = a.SupplierId 
                   left join Branch e on e.Id = a.OperBranchId 
                   left join Operator f on f.Id = a.ApproveOper 
                   left join Dict:SheetType z on z.Id = a.Type
                   left join Dict:SaleWay x on x.Id = a.SaleWay 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.OperBranchId 
                                                                                                                            )")]
    [OrderBy(" a.OperDate desc ")]
    public class InquiryForm : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Derive("z.Name")]
        [Desc("单据类型")]
        public string TypeName { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        [Derive("d.Name")]
        [Desc("供应商")]
        public string SupplierName { get; set; }

        /// <summary>
        /// 经销方式
        /// </summary>
        [Desc("经销方式")]
        public string SaleWay { get; set; }

        /// <summary>
        /// 经销方式
        /// </summary>
        [Derive("x.Name")]
        [Desc("经销方式")]
        public string SaleWayName { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员")]
        public string SalesMan { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员")]
        [Derive("c.Name")]
        public string SalesManName { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        [Desc("有效期")]
        public DateTime ValidityDate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Derive("b.Name")]
        [Desc("制单人")]
        public string OperName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        /// <summary>
        /// 审核人编码
        /// </summary>
        [Desc("审核人编码")]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Derive("f.Name")]
        [Desc("审核人")]
        public string ApproveOperName { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }
        /// <summary>
        /// 多级审核
        /// </summary>
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        [Desc("多级审核")]
        public string StageName { get; set; }

        // SheetId is the column on InquiryFormEntity rows that carries this header's Id.
        [OneToMany("SheetId")]
        public List<InquiryFormEntity> Details
        {
            // The key handed to GetChildren is the property's own name, as in every Details getter
            // in these files. There is no setter, so the list property itself cannot be assigned.
            get { return GetChildren<InquiryFormEntity>("Details"); }
        }
    }
}
