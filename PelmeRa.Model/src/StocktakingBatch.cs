/*
 * Holds one stocktaking batch header and, through its class attributes, the query that loads it.
 * Joins supply the branch, operator, range and approval-stage names, and a grouped subquery (alias
 * T) totals each batch's profit and loss. The Derive expressions refer to the join aliases c, d,
 * d1, d2, e, m and T, so the two must stay in step. Batch lines come through Details.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 盘点批次 
    /// </summary>
    [Desc("盘点批次表")]
    [Table("StocktakingBatch")]
    [UserFilter("a.BranchId")]
    [JoinTables(@"  
                   left join Branch c on c.Id = a.BranchId 
                   left join Operator d on d.Id = a.OperId 
                   left join Operator d1 on d1.Id = a.ApproveOper 
                   left join Operator d2 on d2.Id = a.CheckOper 
                   left join Dict:RangeFlag e on e.Id = a.RangeFlag 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.BranchId 
                                                                                                                            )
                   left join (
                        select a.SheetId,isnull(Sum(BalanceAmount),0) BalanceAmount,isnull(Sum(RetailAmount),0) RetailAmount
                         from 
                        (
	                        select SheetId,SUM(BalanceAmt) as BalanceAmount,sum(BalanceQty*isnull(a.RetailPrice,isnull(e.RetailPrice,b.RetailPrice))) RetailAmount
	                        from StocktakingBatchEntry a 
	                        left join Item b on b.Id = a.ItemId
	                        left join StocktakingBatch d on d.id= a.SheetId
	                        left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId
	                        group by SheetId
	                        union all
	                        select a.SheetId,SUM(a.BalanceQty * a.CostPrice) BalanceAmount,SUM(a.RetailPrice * a.BalanceQty) RetailAmount
	                        from
	                        (
		                        select a.SheetId, a.CostPrice,  isnull(e.RetailPrice,b.RetailPrice) as RetailPrice, a.SystemQty, a.BusinessQty,
		                        (case when exists (select 1 from SysSetting where Id ='Stock_NoStockTakingItemDisposeWay' and Value = '1') then 0 else isnull(a.SystemQty,0) end)  - isnull(a.SystemQty,0) - isnull(a.BusinessQty,0) as BalanceQty
		                        from StocktakingNeglect a  
		                        left join Item b on b.Id = a.ItemId 
		                        left join StocktakingBatch d on d.id= a.SheetId
		                        left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId  
		                        where  1=1
		                        and isnull(b.BatchMGTFlag,'0') = '0'  
		                        and not exists (
			                        select 1  from ItemCombineEntry 
			                        left join ItemCombine on (ItemCombineEntry.CombineId=ItemCombine.ParentItemId) 
			                        where CombineSplitFlag='2' and ItemCombineEntry.ItemId=a.ItemId
		                        ) 
	                        ) a group by a.SheetId
                        ) a group by a.SheetId
                    ) T on a.Id = T.SheetId

    ")]
    [OrderBy(" a.OperDate desc ")]
    public class StocktakingBatch : Entity
    {
        #region property

        [PK]
        [Desc("盘点批次")]
        public string Id { get; set; }

        [Desc("类型")]
        public string Type { get; set; }

        [Desc("盘点仓库")]
        public string BranchId { get; set; }

        [Derive("c.Name")]
        [Desc("盘点仓库")]
        public string BranchName { get; set; }

        [Desc("盘点范围")]
        public string RangeFlag { get; set; }

        [Derive("e.Name")]
        [Desc("盘点范围")]
        public string RangeFlagName { get; set; }

        [Desc("盘点商品类别")]
        public string ItemClsId { get; set; }

        [Calc]
        [Desc("盘点商品类别名称")]
        public string ItemClsName { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }

        // OperName, ApproveOperName and CheckOperName each come from a separate join of Operator
        // (aliases d, d1, d2), one for each stored operator id.
        [Derive("d.Name")]
        [Desc("制单人")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }

        [Derive("d1.Name")]
        [Desc("审核人")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("监察")]
        public string CheckOper { get; set; }

        [Derive("d2.Name")]
        [Desc("监察")]
        public string CheckOperName { get; set; }

        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        [Desc("生成损益标志")]
        [CharBool]
        public bool EntryFlag { get; set; }

        [Desc("生成漏盘标志")]
        [CharBool]
        public bool NeglectFlag { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        // Flow step number, matched against SeqNum in join m to name the current approval stage.
        [Desc("多级审核")]
        public string StageId { get; set; }

        // Once ApproveFlag is 1 this shows the approved label (已审核). Otherwise it takes the stage
        // name from join m: an active template (StatusFlag '1') of this sheet Type, whose step
        // SeqNum equals StageId, for the batch's branch. When that branch's Property is '9', the
        // parent branch is used instead. With no matching flow the name is null.
        [Desc("多级审核")]
        [Derive(@"case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [Desc("盘点总结")]
        public string BatchSummary { get; set; }

        [Desc("单据标志")]
        public string DestroyFlag { get; set; }

        // Only DestroyFlag "1" reads as voided (已作废); null, empty or any other value reads as
        // normal (正常).
        [Desc("单据状态")]
        [Calc]
        public string DestroyState
        {
            get
            {
                string str = "正常";
                if (DestroyFlag == "1") { str = "已作废"; }
                return str;
            }
        }

        // Batch lines, linked by their SheetId column. The getter and setter must keep using the
        // same key, "Details".
        [OneToMany("SheetId")]
        public List<StocktakingBatchEntry> Details
        {
            get { return GetChildren<StocktakingBatchEntry>("Details"); }
            set { SetChildren("Details", value); }
        }

        // Turns RangeFlag into the label shown before the range value: "0" stocktaking category,
        // "1" item category, "2" supplier. Any other value, including null, gives an empty string,
        // and the setter discards what it is given.
        [Calc]
        public string RangeFlagTitle
        {
            get
            {
                string s = "";
                switch (this.RangeFlag)
                {
                    case "0":
                        s = "盘点类别：";
                        break;
                    case "1":
                        s = "商品类别：";
                        break;
                    case "2":
                        s = "供应商：";
                        break;
                }
                return s;
            }
            set { }
        }

        // Sum of two parts per batch. Counted lines in StocktakingBatchEntry add their stored
        // BalanceAmt. Neglect rows add BalanceQty × CostPrice, where BalanceQty is (0 if
        // SysSetting Stock_NoStockTakingItemDisposeWay is '1', else SystemQty) − SystemQty −
        // BusinessQty. For example, SystemQty 5 and BusinessQty 2 give −7 with the setting on and
        // −2 with it off. Batch-managed items and items in a combine with CombineSplitFlag '2' are
        // left out.
        [Desc("盈亏金额")]
        [Derive("T.BalanceAmount")]
        public double BalanceAmount { get; set; }

        // Same two parts, valued at retail. Entry lines use their own RetailPrice, then the
        // ItemBranch price, then Item.RetailPrice. Neglect lines take ItemBranch, then Item. For
        // example, BalanceQty −3 with a branch price of 4 gives −12.
        [Desc("盈亏零售金额")]
        [Derive("T.RetailAmount")]
        public double RetailAmount { get; set; }
        #endregion

    }
}
