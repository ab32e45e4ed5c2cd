/*
 * Maps loading sheets, which tie together a driver, a car, a route and goods lines, with every
 * name field resolved by a SQL join. The car is matched by CarNo, not by the car's key. Driver,
 * creator and approver names all come from Operator under separate aliases. The current approval
 * stage label comes from matching StageId against a multi-level approval flow, and lines link back
 * through SheetId and can be read or replaced as a list.
 */
using System;
using System.Collections.Generic;

using LanteTec.Model;

namespace PelmeRa.Model.Delivery
{
    // The m subquery lists approval stages with their template's sheet type, branch and active
    // flag. A sheet matches a stage when the template flag is '1', the stage number equals
    // StageId, the sheet type equals Type, and the template branch is the creating branch, or that
    // branch's ParentId when its Property is '9'. As this is a left join, a sheet with no matching
    // stage keeps null stage columns.
    [Desc("装车单"), Table("LoadingSingle")]
    [JoinTables(@" left join SysSheetTemplate b on b.SheetType = a.Type
                   left join Operator c on c.Id = a.DeliveryOperId  
                   left join Car d on d.CarNo = a.CarNo 
                   left join DeliveryWay e on e.Id = a.DeliveryWayId 
                   left join Operator f on f.Id = a.OperId 
                   left join Branch g on g.Id = a.OperBranchId 
                   left join Operator h on h.Id = a.ApproveOper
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
    public class LoadingSingle : Entity
    {
        [PK, Desc("单据编号")]
        public string Id { get; set; }
        [Desc("单据类型")]
        public string Type { get; set; }
        [Desc("单据类型"), Derive("b.SheetName")]
        public string TypeName { get; set; }
        [Desc("原始单号")]
        public string VoucherId { get; set; }
        [Desc("司机")]
        public string DeliveryOperId { get; set; }
        [Desc("司机名称"), Derive("c.Name")]
        public string OperatorName { get; set; }
        [Desc("运输车辆")]
        public string CarNo { get; set; }
        [Desc("车主"), Derive("d.CarOwner")]
        public string CarOwnerName { get; set; }
        [Desc("运输路线")]
        public string DeliveryWayId { get; set; }
        [Desc("运输路线名称"), Derive("e.Name")]
        public string DeliveryWayName { get; set; }
        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人"), Derive("f.Name")]
        public string OperName { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        [Desc("制单机构"), Derive("g.Name")]
        public string OperBranchName { get; set; }
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人"), Derive("h.Name")]
        public string ApproveOperName { get; set; }
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        [Desc("审核状态"), CharBool]
        public bool ApproveFlag { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("多级审核")]
        public string StageId { get; set; }
        // An approved sheet always shows the approved label. Otherwise the label is the matched
        // stage's name, or null when no stage matched.
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        [Desc("生效状态"), CharBool]
        public bool EffectFlag { get; set; }
        // Details also has a setter, which hands a new list to SetChildren under the same
        // "Details" key that GetChildren reads.
        [OneToMany("SheetId")]
        public List<LoadingSingleEntry> Details { get { return base.GetChildren<LoadingSingleEntry>("Details"); } set { base.SetChildren("Details", value); } }
    }

    /// <summary>
    /// Each line names its own branch and source voucher, so one loading sheet can carry goods for
    /// several branches and vouchers, with volume and weight per line.
    /// </summary>
    [Desc("装车单字表"), Table("LoadingSingleEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId    
                   left join Branch e on e.Id = a.BranchId ")]
    public class LoadingSingleEntry : Entity
    {
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        [Desc("单据编码")]
        public string SheetId { get; set; }
        [Desc("序号")]
        public int Sequence { get; set; }
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称"), Derive("e.Name")]
        public string BranchName { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("商品名称"), Derive("b.Name")]
        public string ItemName { get; set; }
        [Desc("国际条码"), Derive("b.Barcode")]
        public string Barcode { get; set; }
        [Desc("单位")]
        public string UnitId { get; set; }
        [Desc("单位"), Derive("c.Name")]
        public string UnitName { get; set; }
        [Desc("规格"), Derive("b.Size")]
        public string Size { get; set; }
        [Desc("体积")]
        public double Volume { get; set; }
        [Desc("重量")]
        public double Weight { get; set; }
        [Desc("原始单号")]
        public string VoucherId { get; set; }
        [Desc("原单数量")]
        public double VoucherQty { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }

    }
}
