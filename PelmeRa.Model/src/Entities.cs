/*
 * Maps retail back-office tables to entity classes through attributes, with no logic beyond the
 * Details accessors. In the SQL fragments the entity's own table is alias a. JoinTables adds left
 * joins, and each Derive property is defined by an SQL expression over those aliases, so any alias
 * a Derive uses must be joined by its own class. Header classes expose their line rows as a
 * Details list, kept through the base Entity's GetChildren and SetChildren and linked by the child
 * column (SheetId or RoleId) named in OneToMany. The two approvable sheet headers share one
 * subquery join that finds the current multi-level approval step for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    #region StocktakingNeglect
     /// <summary>
     /// Rows for items left out of a count. Joins run from the line to its item (b) and on to the
     /// item's class, brand and unit, then to the stocktaking batch (d) named by SheetId, and last
     /// to the item's per-branch record (e) for the batch's branch. The e join reads d.BranchId, so
     /// d must stay listed before e; in SQL an ON clause can only refer to tables joined to its
     /// left.
     /// </summary>
     [Desc("漏盘商品表")]
     [Table("StocktakingNeglect")]
     [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join ItemCls cls on b.ItemClsId = cls.Id 
                   left join ItemBrand i on i.Id = b.ItemBrandId
                   left join Unit c on c.Id = b.UnitId 
                   left join StocktakingBatch d on d.id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId ")]
     public class StocktakingNeglect : Entity
     {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// Holds the batch's Id, matched by d.id = a.SheetId; the Derive only reads the row's own
        /// column.
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }

        [Desc("类别编码")]
        [Derive("cls.Id")]
        public string ItemClsId { get; set; }

        [Desc("商品类别")]
        [Derive("cls.Name")]
        public string ItemClsName { get; set; }

        [Desc("品牌编码")]
        [Derive("i.Id")]
        public string ItemBrandId { get; set; }

        [Desc("商品品牌")]
        [Derive("i.Name")]
        public string ItemBrandName { get; set; }

        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode { get; set; }

        [Desc("单位")]
        [Derive("c.Id")]
        public string UnitId { get; set; }

        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        [Desc("库存数量")]
        public double SystemQty { get; set; }

        [Desc("成本价")]
        public double CostPrice { get; set; }

        /// <summary>
        /// Computed from the row's own columns, with no join; for example 12 units at a cost price
        /// of 3.5 give 42.
        /// </summary>
        [Desc("成本金额")]
        [Derive("SystemQty * CostPrice")]
        public double SumPrice { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// isnull takes the branch-specific retail price from ItemBranch when that row exists and
        /// has a price, else the item's own RetailPrice. For example, a NULL branch price and an
        /// item price of 9.9 yield 9.9. If neither is set, the expression is NULL.
        /// </summary>
        [Desc("售价")]
        [Derive("isnull(e.RetailPrice,b.RetailPrice)")]
        public double RetailPrice { get; set; }

        [Desc("税率")]
        public double TaxRate { get; set; }

        [Desc("业务发生数量")]
        public double BusinessQty { get; set; }
    }

    #endregion

    #region StockTarget
    /// <summary>
    /// Stock limits per branch and item. Names come from Branch (b) and Item (c), and the unit (d)
    /// is reached through c.UnitId, so c must be joined before d.
    /// </summary>
    [Desc("库存指标")]
    [Table("StockTarget")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Branch b on b.Id = a.BranchId  
                   left join Item c on c.Id = a.ItemId 
                   left join Unit d on d.Id = c.UnitId  ")]
    public class StockTarget : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }

        [Desc("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        [Desc("商品名称")]
        [Derive("c.Name")]
        public string ItemName { get; set; }

        [Desc("国际条码")]
        [Derive("c.Barcode")]
        public string Barcode { get; set; }

        [Desc("单位")]
        [Derive("d.Id")]
        public string UnitId { get; set; }

        [Desc("单位")]
        [Derive("d.Name")]
        public string UnitName { get; set; }

        [Desc("规格")]
        [Derive("c.Size")]
        public string Size { get; set; }

        [Desc("最大库存量")]
        public double MaxQty { get; set; }

        [Desc("最小库存量")]
        public double MinQty { get; set; }

        [Desc("订货点")]
        public double OrderPoint { get; set; }
    }
    #endregion

    #region TransferInternal

     // Header of an in-store transfer from BranchId to DestBranchId. Branch is joined twice, as d
     // for the source and e for the destination, and Operator twice, as b for the maker and c for
     // the approver, so each Derive must use the matching alias. The m subquery lists approval
     // steps with their template's sheet type, branch and status. A step matches when StatusFlag
     // is '1', SeqNum equals StageId and SheetType equals Type, and its branch equals the header
     // branch's ParentId when that branch's Property is '9', otherwise the header branch's own Id.
     [Desc("店内调拨单主表")]
     [Table("TransferInternal")]
     [UserFilter("a.BranchId")]
     [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.ApproveOper 
                   left join Branch d on d.Id = a.BranchId 
                   left join Branch e on e.Id = a.DestBranchId  
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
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
     public class TransferInternal : Entity
     {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("调出仓")]
        public string BranchId { get; set; }

        [Desc("调出仓")]
        [Derive("d.Name")]
        public string BranchName { get; set; }

        [Desc("调入仓")]
        public string DestBranchId { get; set; }

        [Desc("调入仓")]
        [Derive("e.Name")]
        public string DestBranchName { get; set; }

        [Desc("单据金额")]
        public double Amount { get; set; }

        [Desc("制单人编码")]
        public string OperId { get; set; }

        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("审核人编码")]
        public string ApproveOper { get; set; }

        [Desc("审核人")]
        [Derive("c.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("多级审核")]
        public string StageId { get; set; }

        // Shows the fixed text 已审核 once ApproveFlag is 1. Otherwise it shows the step name found
        // by the m join for StageId, or NULL when no active step matches, for example StageId '2'
        // with no step 2 for the resolved branch.
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }

        [Desc("单据摘要")]
        [Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }

        // Entry rows whose SheetId equals this header's Id, as the entry's own join d.id =
        // a.SheetId also shows. Getter and setter pass the same key, "Details", to the base
        // Entity.
        [OneToMany("SheetId")]
        public List<TransferInternalEntry> Details
        {
            get { return GetChildren<TransferInternalEntry>("Details"); }
            set { SetChildren("Details", value); }
        }
     }
     #endregion

    #region TransferInternalEntry
     /// <summary>
     /// Lines of a transfer. The header is joined as d so that Stock (s) can be matched on the
     /// line's item at the header's source branch. Because s refers to d, d stays ahead of it in
     /// the join list.
     /// </summary>
     [Desc("店内调拨单子表")]
     [Table("TransferInternalEntry")]
     [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId
                   left join TransferInternal d on d.id= a.SheetId
                   left join Stock s on s.ItemId=a.ItemId and s.BranchId=d.BranchId")]
     public class TransferInternalEntry:Entity
     {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }

        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode { get; set; }

        [Desc("单位")]
        public string UnitId { get; set; }

        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        [Desc("采购规格")]
        public double UnitFactor { get; set; }

        [Desc("调拨数量")]
        public double TransferQty { get; set; }

        [Desc("库存单位数量")]
        public double ActualQty { get; set; }

        [Desc("单价")]
        public double ActualPrice { get; set; }

        [Desc("金额")]
        public double SubAmt { get; set; }

        [Desc("税率")]
        public double TaxRate { get; set; }

        [Desc("进项税率")]
        public double InTaxRate { get; set; }

        [Desc("保质天数")]
        [Derive("b.ShelfLife")]
        public int ShelfLife { get; set; }

        [Desc("生产日期")]
        public DateTime ProductionDate { get; set; }

        [Desc("保质期")]
        public DateTime ValidDate { get; set; }

        /// <summary>
        /// Stock of the item at the source branch (the header's BranchId), not at the destination.
        /// It is NULL when Stock has no row for that item and branch.
        /// </summary>
        [Desc("库存数量")]
        [Derive("s.StockQty")]
        public double StockQty { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("批次管理标识")]
        [Derive("b.BatchMGTFlag")]
        public string BatchMGTFlag { get; set; }

        [Desc("批次号")]
        public string BatchId { get; set; }

     }
 #endregion

    #region Department

     /// <summary>
     /// Plain lookup of department code and name, with no joins; Name carries the Title attribute,
     /// as in Role.
     /// </summary>
     [Desc("部门信息")]
     [Table("Department")]
     public class Department : Entity
     {
        [PK]
        [Desc("部门编码")]
        public string Id { get; set; }

        [Title]
        [Desc("部门名称")]
        public string Name { get; set; }
     }

     #endregion

    #region Role

     /// <summary>
     /// Role record holding flags such as RequireValidateMacAddr and NewQueryGrant, stored as
     /// CharBool booleans, together with its function grants.
     /// </summary>
     [Table("Role")]
     [Desc("角色信息")]
     public class Role : Entity
     {
        [PK]
        [Desc("角色编码")]
        public string Id { get; set; }

        [Title]
        [Desc("角色名称")]
        public string Name { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("是否校验MAC地址标志")]
        [CharBool]
        public bool RequireValidateMacAddr { get; set; }

        [Desc("工作台左边区域显示方式")]
        public string DisplayWay { get; set; }

        [Desc("管理报表特性")]
        [CharBool]
        public bool NewQueryGrant { get; set; }

        /// <summary>
        /// Grant rows whose RoleId equals this role's Id, stored through the base Entity under the
        /// key "Details".
        /// </summary>
        [OneToMany("RoleId")]
        public List<RoleFuncGrant> Details
        {
            get { return GetChildren<RoleFuncGrant>("Details"); }
            set { SetChildren("Details", value); }
        }
     }

     /// <summary>
     /// One grant per row, linking RoleId to a FuncId with a FuncGrant value. FlowId is a string
     /// key here, unlike the numeric FlowId of the other line tables.
     /// </summary>
     [Table("RoleFuncGrant")]
     [Desc("角色功能权限表")]
     public class RoleFuncGrant : Entity
     {
        [PK]
        [Desc("流水号")]
        public string FlowId { get; set; }

        [Desc("角色编码")]
        public string RoleId { get; set; }

        [Desc("功能项编号")]
        public string FuncId { get; set; }

        [Desc("权限")]
        public string FuncGrant { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }
     }
     #endregion
    #region selectOrderVoucher
     /// <summary>
     /// Has no Table or JoinTables, so every name column, such as BranchName or SupplierName, is a
     /// plain property rather than a Derive over a join. Supplier, customer, distribution-centre,
     /// delivery, receipt and stocktaking-range columns sit side by side. OperDate is a string
     /// here, unlike the DateTime OperDate of the sheet headers.
     /// </summary>
     [Desc("选择原始单据")]
     public class SelectOrderVoucher:Entity
     {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Title]
        [Desc("机构编码")]
        public string BranchId { get; set; }

        [Title]
        [Desc("机构名称")]
        public string BranchName { get; set; }

        [Desc("配送中心编码")]
        public string DCBranchId { get; set; }

        [Desc("配送中心名称")]
        public string DCBranchName { get; set; }

        [Desc("对接业务机构")]
        public string DestBranchId { get; set; }

        [Desc("对接业务机构")]
        public string DestBranchName { get; set; }

        [Desc("供应商编码")]
        public string SupplierId { get; set; }

        [Desc("供应商名称")]
        public string SupplierName { get; set; }

        [Desc("客户编码")]
        public string CustomerId { get; set; }

        [Desc("客户名称")]
        public string CustomerName { get; set; }

        [Desc("单据金额\t")]
        public double Amount { get; set; }

        [Desc("付款日期")]
        public DateTime PayDate { get; set; }

        [Desc("有效日期")]
        public DateTime ValidityDate { get; set; }

        [Desc("单据状态")]
        public string OrderStatusName { get; set; }

        [Desc("收货状态")]
        public string ReceiveStatusName { get; set; }

        [Desc("送货状态")]
        public string DeliverStatusName { get; set; }

        [Desc("盘点范围")]
        public string RangeFlagName{ get; set; }

        [Desc("盘点商品类别")]
        public string RangeName { get; set; }

        [Desc("制单日期")]
        public string OperDate { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }
     }

     #endregion

    #region Gift
     /// <summary>
     /// Gift catalogue entry. StatusName comes from the GiftStatus dictionary (b) matched on
     /// Status, while Unit is a free string with no join behind it.
     /// </summary>
     [Desc("礼品信息")]
     [Table("Gift")]
     [JoinTables(@" left join Dict:GiftStatus b on b.Id = a.Status ")]
     public class Gift : Entity
     {
        [PK]
        [Desc("礼品编码")]
        public string Id { get; set; }

        [Desc("礼品名称")]
        public string Name { get; set; }

        [Desc("单位")]
        public string Unit { get; set; }

        [Desc("兑换积分")]
        public double DeductionIntegral { get; set; }

        [Desc("状态")]
        public string Status { get; set; }

        [Desc("状态")]
        [Derive(" b.Name ")]
        public string StatusName { get; set; }
     }
 #endregion

    #region GiftStock
     /// <summary>
     /// Quantity on hand per branch and gift, with no joins. ItemId is described as the gift code,
     /// the role GiftId plays in GiftStockAdjustEntry.
     /// </summary>
     [Table("GiftStock")]
     public class GiftStock : Entity
     {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("仓库编码")]
        public string BranchId { get; set; }

        [Desc("礼品编码")]
        public string ItemId { get; set; }

        [Desc("库存数量")]
        public double StockQty { get; set; }

     }
 #endregion

    #region GiftStockAdjust

    /// <summary>
    /// Gift stock in/out sheet. It uses the same multi-level approval join as TransferInternal,
    /// matching the stage on StageId, Type and the branch, or the branch's parent when its Property
    /// is '9'. Operator is joined as c for the maker and d for the approver.
    /// </summary>
    [Table("GiftStockAdjust")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Branch b on b.Id = a.BranchId
                   left join Operator c on c.Id = a.OperId 
                   left join Operator d on d.Id = a.ApproveOper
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
    public class GiftStockAdjust : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("出入库标志")]
        public string IOFlag { get; set; }

        /// <summary>
        /// A NULL IOFlag is treated as '-1' and shown as 出库 (out), and '1' is shown as 入库 (in). Any
        /// other value has no matching WHEN, so the CASE yields NULL; for example, IOFlag '0' gives
        /// no name.
        /// </summary>
        [Desc("出入库标志")]    
        [Derive(@"(case isnull(a.IOFlag,'-1') 
                  when '-1' then '出库'
                  when '1' then '入库' end)")]
        public string IOFlagName { get; set; }

        [Desc("仓库编码")]
        public string BranchId { get; set; }

        [Desc("仓库")]
        [Derive("b.Name")]
        public string BranchName { get; set; }

        [Desc("制单人编码")]
        public string OperId { get; set; }

        [Desc("制单人")]
        [Derive("c.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("审核人编码")]
        public string ApproveOper { get; set; }

        [Derive("d.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        [Desc("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        /// Same rule as TransferInternal.StageName: approved sheets show 已审核, and others show the
        /// matched step name or NULL.
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// Entries linked through their SheetId to this sheet's Id, read through the base Entity
        /// under the key "Details".
        /// </summary>
        [OneToMany("SheetId")]
        public List<GiftStockAdjustEntry> Details
        {
            get { return GetChildren<GiftStockAdjustEntry>("Details"); }
        }

    }
    
    /// <summary>
    /// Lines of a gift adjustment. Gift name and unit are taken from Gift (b) by GiftId. SheetId is
    /// an ordinary stored column here and carries the header's Id.
    /// </summary>
    [Desc("礼品入库单子表")]
    [Table("GiftStockAdjustEntry")]
    [JoinTables(" left join Gift b on b.Id = a.GiftId")]
    public class GiftStockAdjustEntry : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编码")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("礼品编码")]
        public string GiftId { get; set; }

        [Desc("礼品名称")]
        [Derive("b.Name")]
        public string GiftName { get; set; }

        [Desc("单位")]
        [Derive("b.Unit")]
        public string Unit { get; set; }

        [Desc("数量")]
        public double ActualQty { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

    }
     #endregion

    #region IntegralFlow
    /// <summary>
    /// Log of member point changes, ordered newest first by OperDate. It has no joins, so operator
    /// and branch appear only as codes. Each row stores the amount, the points changed, the running
    /// total spent and the remaining balance as given. Other1 to Other3 and Num1 to Num2 are
    /// generic extra text and number fields.
    /// </summary>
    [Desc("积分变更流水表")]
    [Table("IntegralFlow")]
    [OrderBy(" a.OperDate desc ")]
    public class IntegralFlow : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("会员卡号")]
        public string VipId { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }

        [Desc("操作类型")]
        public string OperType { get; set; }

        [Desc("操作员")]
        public string OperId { get; set; }

        [Desc("操作日期")]
        public DateTime OperDate { get; set; }

        [Desc("操作描述")]
        public string OperDescription { get; set; }

        [Desc("金额")]
        public double Amt { get; set; }

        [Desc("积分")]
        public double Integral { get; set; }

        [Desc("累计消费额")]
        public double TotalConsAmt { get; set; }

        [Desc("结余积分")]
        public double SettleIntegral { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("其它1")]
        public string Other1 { get; set; }

        [Desc("其它2")]
        public string Other2 { get; set; }

        [Desc("其它3")]
        public string Other3 { get; set; }

        [Desc("数字1")]
        public double Num1 { get; set; }

        [Desc("数字2")]
        public double Num2 { get; set; }
    }
    #endregion
}
