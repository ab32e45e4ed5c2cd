/*
 * Maps a customer item price adjustment sheet header to the CustomerItemAdjustPrice table, adding
 * names through joins: b is the maker and c the approver in Operator, and d is the Customer named
 * by CustomerId. The m subquery picks the approval stage whose SeqNum equals StageId and whose
 * SheetType equals Type, among templates with StatusFlag '1' bound to a branch; that branch is the
 * ParentId of the OperBranchId row when its Property is '9', else OperBranchId itself. StageName
 * then shows '已审核' once ApproveFlag is 1, the matched stage name before that, or null when no
 * stage matches. Rows list newest OperDate first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 客户商品价格调价单
    /// </summary>
    [Desc("客户商品价格调价单"), Table("CustomerItemAdjustPrice")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Customer d on d.Id=a.CustomerId
                   left join Operator c on c.Id = a.ApproveOper 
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
    [OrderBy(@" a.OperDate desc ")]
    public class CustomerItemAdjustPrice : Entity
    {        
        /// <summary>
        ///单据编号
        /// </summary>
        [PK, Desc("单据编号")]
        public string Id{get; set;}

        /// <summary>
        ///单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }

        /// <summary>
        ///客户编号
        /// </summary>
        [Desc("客户编码")]
        public string CustomerId{get; set;}
        
        /// <summary>
        ///客户
        /// </summary>
        [Desc("客户名称"), Derive("d.Name")]
        public string CustomerName{get; set;}

        /// <summary>
        ///制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId{get; set;}

        /// <summary>
        ///制单人
        /// </summary>
        [Desc("制单人"), Derive("b.Name")]
        public string OperName{get; set;}

        /// <summary>
        ///制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate{get; set;}

        /// <summary>
        ///制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId{get; set;}
        
        /// <summary>
        ///审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper{get; set;}

        /// <summary>
        ///审核人
        /// </summary>
        [Desc("审核人"), Derive("c.Name")]
        public string ApproveOperName{get; set;}

        /// <summary>
        ///审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        ///审核状态
        /// </summary>
        [Desc("审核状态"), CharBool]
        public bool ApproveFlag { get; set; }

        /// <summary>
        ///多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        ///多级审核
        /// </summary>
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        /// <summary>
        ///备注
        /// </summary>
        [Desc("备注")]
        public string Memo{get; set;}
        
        /// <summary>
        ///明细项
        /// </summary>
        [OneToMany("SheetId")]
        public List<CustomerItemAdjustPriceEntry> Details
        {
            // Loads the detail lines by passing the literal "Details", the same as this property's
            // name, to the base Entity's GetChildren, with the OneToMany attribute naming SheetId
            // as the child column that links each line to this sheet. The property has no setter,
            // so callers reach the lines only through the list GetChildren returns.
            get { return GetChildren<CustomerItemAdjustPriceEntry>("Details"); }
        }
    }
}
