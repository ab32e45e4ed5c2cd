/*
 * Models a delivery sheet header over the Delivery table, with its lines and vouchers reached as
 * children linked by SheetId. Branch ids, operators, approval state and reversal state are stored.
 * Names and totals come from Derive expressions over the JoinTables aliases, including a per-sheet
 * aggregate of DeliveryEntry and a lookup of the current multi-level approval step. Lists are
 * sorted by OperDate, newest first.
 */
namespace PelmeRa.Model
{
	using System;
	using System.Collections.Generic;

	using LanteTec.Model;

	// UserFilter names the two branch columns DCBranchId and BranchId. The t subquery totals
	// DeliveryEntry per sheet and treats null as 0, so lines with CRetailSubAmt 30, null and 20
	// give 50. Alias m finds the approval step whose SeqNum equals StageId, for an active ('1')
	// template of this sheet type. It matches at the DC branch itself or, when that branch has
	// Property '9', at the branch's ParentId.
	[Desc("配送单"), LanteTec.Model.Table("Delivery"), UserFilter("a.DCBranchId;a.BranchId")]
    [JoinTables(@" left join SysSheetTemplate b on b.SheetType = a.Type
                   left join Branch c on c.Id = a.BranchId 
                   left join Branch d on d.Id = a.DCBranchId 
                   left join Operator f on f.Id = a.OperId 
                   left join Operator k on k.Id = a.PickerId 
                   left join Branch g on g.Id = a.OperBranchId 
                   left join Operator h on h.Id = a.ApproveOper 
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                   left join (SELECT SheetId,SUM(isnull(CRetailSubAmt,0)) as SumCRetailSubAmt,SUM(isnull(DeliveryQty,0)) as SheetQty FROM DeliveryEntry  GROUP BY SheetId) t on t.SheetId = a.Id
                   left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'ReceiveStatus') y on y.Id = a.DeliveryState  
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.DCBranchId 
                                                                                                                            )")]
    [OrderBy(" a.OperDate desc ")]
    public class DeliveryMaster : LanteTec.Model.Entity
	{
        public DeliveryMaster()
        { }


		#region persist property

        [PK]
        [Desc("单据编号")]
        public string Id
        { get; set; }

        [Desc("单据类型")]
        public string Type
        { get; set; }

        [Desc("打印次数")]
        public int PrintCount
        { get; set; }

        [Desc("单据类型"), Derive("b.SheetName")]
        public string TypeName
        { get; set; }

        [Desc("出入库标志")]
        public int IOFlag
        { get; set; }

        [Desc("配送中心编码")]
        public string DCBranchId
        { get; set; }

        [Desc("配送中心"), Derive("d.Name")]
        public string DCBranchName
        { get; set; }

        [Desc("收货机构编码")]
        public string BranchId
        { get; set; }

        [Title, Desc("收货机构"), Derive("c.Name")]
        public string BranchName
        { get; set; }

        [Title, Desc("收货地址"), Derive("c.Addr")]
        public string DeliveryAddress
        { get; set; }

        [Desc("单据金额")]
        public double Amount
        { get; set; }

        [Desc("单据行费")]
        public double IndustryAmt
        { get; set; }

        [Desc("零售金额"), Derive("t.SumCRetailSubAmt")]
        public double SumCRetailSubAmt
        { get; set; }

        // The total of DeliveryQty over the sheet's lines, summed with nulls as 0 and without any
        // unit conversion.
        [Desc("单据数量"), Derive("t.SheetQty")]
        public double SheetQty
        { get; set; }

        [Desc("制单人")]
        public string OperId
        { get; set; }

        [Desc("制单人"), Derive("f.Name")]
        public string OperName
        { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate
        { get; set; }

        [Desc("制单机构")]
        public string OperBranchId
        { get; set; }

        [Desc("制单机构"), Derive("g.Name")]
        public string OperBranchName
        { get; set; }

        [Desc("审核人")]
        public string ApproveOper
        { get; set; }

        [Desc("审核人"), Derive("h.Name")]
        public string ApproveOperName
        { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate
        { get; set; }

        [Desc("审核状态"), CharBool]
        public bool ApproveFlag
        { get; set; }

        [Desc("备注")]
        public string Memo
        { get; set; }

        [Desc("多级审核")]
        public string StageId
        { get; set; }

        // Approved sheets show the fixed approved label whatever StageId holds. Other sheets show
        // the matched step's name, or null when alias m found none.
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName
        { get; set; }

        [Desc("装车状态"), CharBool]
        public bool LoadingFlag
        { get; set; }

        // Marked Calc but a plain auto-property, so it stays empty until something assigns it; the
        // same holds for TextItemNo and VoucherId.
        [Desc("装车状态名称"), Calc]
        public string LoadingFlagName
        { get; set; }

        [Desc("物流信息")]
        public string LogisticInfo
        { get; set; }

        [Desc("收货状态")]
        public string DeliveryState
        { get; set; }

        // The name looked up for DeliveryState among the ReceiveStatus entries of DictTable.
        [Desc("收货状态"), Derive("y.Name")]
        public string DeliveryStatus
        { get; set; }
        
        [Desc("单据摘要编码")]
        public string DocumentSummaryId
        { get; set; }

        [Desc("单据摘要"), Derive("ds.Name")]
        public string DocumentSummaryName
        { get; set; }
        [Desc("红冲状态")]
        public string RedState
        { get; set; }

        // Only '0' and '1' have their own labels; any other RedState, null included, falls to the
        // generic reversal label.
        [Desc("红冲状态"), Derive("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]
        public string RedStateName
        { get; set; }

        [Desc("红冲单据")]
        public string RedSheetId
        { get; set; }

        [Desc("13位、18位重量单价码"), Calc]
        public string TextItemNo
        { get; set; }

        [Desc("原始单号"), Calc]
        public string VoucherId
        { get; set; }
        [Desc("拣货员")]
        public string PickerId
        { get; set; }
        [Desc("拣货员"), Derive("k.Name")]
        public string PickerName
        { get; set; }
		#endregion persist property

		#region children navigate property
        
        // The getter and setter share the key "Details", so keep them equal if either changes.
        // Children are matched on SheetId, the same column that DeliveryEntry exposes and the t
        // subquery groups by.
        [OneToMany("SheetId")] //设置一对多关系中的"一"方，构成主单子单关系
        public List<DeliveryEntry> Details
        {
            get { return GetChildren<DeliveryEntry>("Details"); }
            set { SetChildren("Details", value); }
        }

        // Read-only, since there is no setter: vouchers are reached only through GetChildren under
        // the key "Vouchers".
        [OneToMany("SheetId")]
        public List<DeliveryVoucher> Vouchers
        {
            get { return GetChildren<DeliveryVoucher>("Vouchers"); }
        }

		#endregion children navigate property
	}

}
