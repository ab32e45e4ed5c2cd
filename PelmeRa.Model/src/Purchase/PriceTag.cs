/*
 * Maps a price tag request sheet and its lines, with display columns resolved from joined tables.
 * PriceTag rows load newest first, and each carries the name of its current approval stage.
 * PriceTagEntry lines come back in Sequence order and link to their header through SheetId. Item
 * name and unit are chosen per barcode, falling back to the item's own values.
 */
using System.Collections.Generic;
using LanteTec.Model;
using System;

namespace PelmeRa.Model.Purchase
{
    /// <summary>
    /// The m subquery lists the stages of active approval templates (StatusFlag '1'). A row matches
    /// on stage number, sheet type and branch, and a branch whose Property is '9' is looked up
    /// under its ParentId instead of its own Id. For example, a branch with Property '9' and
    /// ParentId P uses the templates registered for P.
    /// </summary>
    [Desc("价签申请单"), Table("PriceTag"),
    JoinTables(@" left join Branch b on a.BranchID = b.Id 
                   left join Operator d on a.OperId=d.Id
                   left join Operator e on a.ApproveOper=e.Id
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
    public class PriceTag : Entity
    {
        #region Fields
        [PK, Desc("单据编号")]
        public string Id { get; set; }
        [Desc("单据类型")]
        public string Type { get; set; }
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称"), Derive("b.Name")]
        public string BranchName { get; set; }
        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人"), Derive("d.Name")]
        public string OperName { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人"), Derive("e.Name")]
        public string ApproveOperName { get; set; }
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        [Desc("审核标志"), CharBool]
        public bool ApproveFlag { get; set; }
        [Desc("多级审核")]
        public string StageId { get; set; }
        /// <summary>
        /// Once ApproveFlag is 1 this shows approved whatever the stage is. Before that it is the
        /// stage name found through m, or null when no active template matches.
        /// </summary>
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        [OneToMany("SheetId")]
        public List<PriceTagEntry> Details { get { return GetChildren<PriceTagEntry>("Details"); } set { SetChildren("Details", value); } }
        [Desc("打印次数")]
        public int PrintCount { get; set; }
        #endregion Fields
    }

    [Desc("价签申请单子表"), Table("PriceTagEntry"),
    JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join ItemBarcodeUnit ibu on ibu.ItemId=a.ItemId and ibu.Barcode=a.Barcode
                   left join unit c on c.id=b.UnitId
                   left join unit d on d.id=ibu.UnitId
    "),
    OrderBy(" a.Sequence ")]
    public class PriceTagEntry : Entity
    {
        #region Fields
        [PK, Desc("流水号")]
        public int FlowId { get; set; }
        [Desc("单据编号")]
        public string SheetId { get; set; }
        [Desc("序号	")]
        public int Sequence { get; set; }
        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("国际条码")]
        public string Barcode { get; set; }
        [Desc("商品名称")]
        [Derive(@"case when rtrim(ibu.BarcodeName) is null then b.Name
				    else case when rtrim(ibu.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else ibu.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }

        [Desc("单位")]
        [Derive("ISNULL(d.Name,c.Name)")]
        public string UnitName { get; set; }

        [Desc("规格"),Derive("b.Size")]
        public string Size { get; set; }

        [Desc("包装因子")]
        public double UnitFactor { get; set; }

        [Desc("打印数量")]
        public int PrintNum { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        #endregion Fields
    }
}
