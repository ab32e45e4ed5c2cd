/*
 * Maps a direct-delivery order header as alias a, plus its entry lines, with joins that turn each
 * code column into a display name; Operator is joined four times, once per role column. Subquery m
 * picks the current multi-level approval step: a flow row whose template has StatusFlag '1', whose
 * SeqNum equals StageId and whose SheetType equals Type. The template branch must be the order
 * branch's ParentId when that branch has Property '9', else the branch itself. For example, branch
 * S with Property '9' and parent P uses P's template. StageName shows a fixed approved label when
 * ApproveFlag is 1, otherwise m.StageName, which is null when no step matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model.Purchase
{
    /// <summary>
    /// 直配订单主表实体类
    /// </summary>
    [Desc("直配订单主表")]
    [Table("DirectDeliveryOrder")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.SalesMan 
                   left join Supplier d on d.Id = a.SupplierId 
                   left join Branch e on e.Id = a.BranchId 
                   left join Operator f on f.Id = a.ApproveOper 
                   left join Operator g on g.Id = a.CancelOper 
                   left join SysSheetTemplate z on z.SheetType = a.Type
                   left join Dict:SaleWay x on x.Id = a.SaleWay
                   left join Dict:ReceiveStatus_Pm y on y.Id = a.ReceiveStatus 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.BranchId 
                                                                                                                            )")]
     [OrderBy(" a.OperDate desc ")]
    public class DirectDeliveryOrder : Entity
    {
        /// <summary>
        /// 单据编码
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
        ///  单据类型
        /// </summary>
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string TypeName { get; set; }


        /// <summary>
        /// 原始单据编码
        /// </summary>
        [Desc("原始单据编号")]
        public string VoucherId { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }

        /// <summary>
        /// 采购仓
        /// </summary>
        [Desc("采购仓")]
        [Derive("e.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        [Desc("供应商")]
        [Derive("d.Name")]
        public string SupplierName { get; set; }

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
        /// 经销方式
        /// </summary>
        [Desc("经销方式")]
        public string SaleWay { get; set; }

        /// <summary>
        /// 经销方式
        /// </summary>
        [Desc("经销方式")]
        [Derive("x.Name")]
        public string SaleWayName { get; set; }

        /// <summary>
        /// 收货期限
        /// </summary>
        [Desc("收货期限")]
        public DateTime ValidityDate { get; set; }

        /// <summary>
        /// 订金金额
        /// </summary>		
        [Desc("订金金额")]
        public double DepositAmt { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额")]
        public double Amount { get; set; }

        /// <summary>
        /// 收货状态
        /// </summary>	
        [Desc("收货状态")]
        public string ReceiveStatus { get; set; }

        /// <summary>
        /// 收货状态
        /// </summary>			
        [Desc("收货状态")]
        [Derive("y.Name")]
        public string ReceiveStatusName { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        [Derive("b.Name")]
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
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        [Derive("f.Name")]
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
        /// 生效状态
        /// </summary>
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }

        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人")]
        public string CancelOper { get; set; }

        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人")]
        [Derive("g.Name")]
        public string CancelOperName { get; set; }

        /// <summary>
        /// 终止日期
        /// </summary>
        [Desc("终止日期")]
        public DateTime CancelDate { get; set; }

        /// <summary>
        /// 终止原因
        /// </summary>
        [Desc("终止原因")]
        public string CancelReason { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 多级审核标示
        /// </summary>		
        [Desc("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        /// 多级审核名称
        /// </summary>		
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        /// <summary>
        /// 明细
        /// </summary>
        [OneToMany("SheetId")]
        public List<DirectDeliveryOrderEntry> Details
        {
            // Details has only a getter, so the entry list cannot be replaced through this
            // property. OneToMany names SheetId, the entry column that DirectDeliveryOrderEntry
            // reads back as a.SheetId and describes as the order number, the same Desc as this
            // class's Id. Each entry carries its own BranchId joined to Branch, so the lines of
            // one order may name different stores.
            get
            {
                // The list comes from the Entity base class, keyed by the string "Details", this
                // property's name. Entry rows arrive with Barcode, ItemName, UnitName, Size and
                // BranchName taken from their own Item, Unit and Branch joins.
                return base.GetChildren<DirectDeliveryOrderEntry>("Details");
            }
        }
    }
}
