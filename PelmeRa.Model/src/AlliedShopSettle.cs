/*
 * Maps an allied-shop settlement sheet and its lines, where each line refers to one original
 * voucher by VoucherId. The header follows the same join pattern as the advance receipt. The
 * header has no BranchId property, so both the user filter and the approval-stage branch lookup
 * use OperBranchId. Each AlliedShopSettleEntry names its voucher kind from the voucher prefix and
 * holds due, already received, received-now and rounded-off amounts. NotPaidAmt is computed in
 * memory from the line's own amounts, while red-reversal state lives on the header.
 */
using System;
using System.Collections.Generic;

using LanteTec;
using LanteTec.Model;
using ZalvoRa.Core;


namespace PelmeRa.Model
{
    // Stage lookup mirrors the advance receipt, except that the branch subquery reads
    // a.OperBranchId: a sheet issued by a branch whose Property is '9' takes its approval flow
    // from that branch's ParentId.
    [Desc( "加盟商结算主表" )]
    [Table( "AlliedShopSettle" )]
    [UserFilter( "a.OperBranchId" )]
    [JoinTables(
    @" left join Operator b on b.Id = a.OperId 
                   left join Branch d on d.Id = a.AlliedShopId  
                   left join Operator f on f.Id = a.ApproveOper 
                   left join SysSheetTemplate z on z.SheetType = a.Type 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.OperBranchId 
                                                                                                                            )" )]
    [OrderBy( " a.OperDate desc " )]
    public class AlliedShopSettle : Entity
    {
        [Desc( "单据编号" )]
        [PK]
        public String Id { get; set; }

        [Desc( "业务类型" )]
        public String Type { get; set; }

        [Desc( "业务类型" )]
        [Derive( "z.SheetName" )]
        public String TypeName { get; set; }

        [Desc( "加盟商编码" )]
        public String AlliedShopId { get; set; }

        [Desc( "加盟商" )]
        [Derive( "d.Name" )]
        public String AlliedShopName { get; set; }

        /// <summary>
        /// The header's PayWay is a plain code; no join here resolves a name for it.
        /// </summary>
        [Desc( "付款方式" )]
        public String PayWay { get; set; }

        [Desc( "单据金额" )]
        public Double SheetAmt { get; set; }

        [Desc( "制单人" )]
        public String OperId { get; set; }

        [Desc( "制单人" )]
        [Derive( "b.Name" )]
        public String OperName { get; set; }

        [Desc( "制单机构" )]
        public String OperBranchId { get; set; }

        [Desc( "制单日期" )]
        public DateTime OperDate { get; set; }

        [Desc( "审核人" )]
        public String ApproveOper { get; set; }

        [Desc( "审核人" )]
        [Derive( "f.Name" )]
        public String ApproveOperName { get; set; }

        [Desc( "审核日期" )]
        public DateTime ApproveDate { get; set; }

        [Desc( "审核状态" )]
        [CharBool]
        public Boolean ApproveFlag { get; set; }

        [Desc( "备注" )]
        public String Memo { get; set; }

        /// <summary>
        /// Addr and Linkman are read from the shop's Branch row (alias d) when the sheet is
        /// queried, so they show that row's values at query time.
        /// </summary>
        [Desc( "地址" )]
        [Derive( "d.Addr" )]
        public string Addr { get; set; }

        [Desc( "联系人" )]
        [Derive( "d.Linkman" )]
        public String Linkman { get; set; }

        [Desc( "多级审核" )]
        public string StageId { get; set; }

        [Desc( "多级审核" )]
        [Derive( @"case when(a.ApproveFlag=1) then '已审核' else m.StageName end" )]
        public string StageName { get; set; }

        /// <summary>
        /// SheetPayAmt always returns SheetAmt, and its setter ignores the value, so assigning it
        /// changes nothing and SheetAmt stays the only source.
        /// </summary>
        [Desc( "本次付款金额" )]
        [Calc]
        public double SheetPayAmt
        { 
            get { return SheetAmt; }
            set { }
        }

        [Desc( "红冲状态" )]
        public String RedState { get; set; }

        /// <summary>
        /// '0' and '1' each get their own label; any other value, NULL included, falls to the ELSE
        /// label.
        /// </summary>
        [Desc( "红冲状态" )]
        [Derive( "case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end" )]
        public String RedStateName { get; set; }

        [Desc( "红冲单据" )]
        public String RedSheetId { get; set; }

        /// <summary>
        /// Children are loaded by GetChildren under the name "Details" and linked to this header's
        /// Id through their SheetId column.
        /// </summary>
        [OneToMany( "SheetId" )]
        public List<AlliedShopSettleEntry> Details
        {
            get { return GetChildren<AlliedShopSettleEntry>( "Details" ); }
        }
    }

    /// <summary>
    /// RPFlagName is resolved from the numeric RPFlag through the Dict:RPFlag join on alias b.
    /// </summary>
    [Desc( "加盟商结算单子表" )]
    [Table( "AlliedShopSettleEntry" )]
    [JoinTables( " left join Dict:RPFlag b on b.Id=a.RPFlag" )]
    public class AlliedShopSettleEntry : Entity
    {
        [Desc( "流水号" )]
        [PK]
        public Double FlowId { get; set; }

        [Desc( "单据编号" )]
        public String SheetId { get; set; }

        [Desc( "序号" )]
        public Int32 Sequence { get; set; }

        [Desc( "收付标志" )]
        public Int32 RPFlag { get; set; }

        [Desc( "收付标志" )]
        [Derive( "b.Name" )]
        public String RPFlagName { get; set; }

        [Desc( "原始单号" )]
        public String VoucherId { get; set; }

        /// <summary>
        /// The first two characters of VoucherId choose the voucher kind; for example, a VoucherId
        /// starting with DS yields the label listed for DS. With no ELSE branch, any other prefix
        /// or a NULL VoucherId gives NULL.
        /// </summary>
        [Desc( "业务类型" )]
        [Derive( 
        @" (case left(a.VoucherId,2)       
                         when 'AF' then '加盟商费用单'
                         when 'AY' then '加盟商预收款单' 
                         when 'AS' then '加盟商结算单'   
                         when 'DS' then '配送单'   
                         when 'DP' then '配退收货单'  
                         when 'DF' then '配送差异单'  
                         when 'TB' then '调拨出库单'  
                         when 'TR' then '调拨入库单' 
                    end) " )]
        public String SheetTypeName { get; set; }
        
        /// <summary>
        /// VoucherAmount reads the same a.SheetAmt column that SheetAmt maps, so after loading both
        /// hold the line's amount.
        /// </summary>
        [Desc( "单据金额" )]
        [Derive( "a.SheetAmt" )]
        public Double VoucherAmount { get; set; }
     
        [Desc( "应收金额" )]
        public Double SheetAmt { get; set; }

        /// <summary>
        /// Subtracts PaidAmt from SheetAmt and rounds through a two-decimal string: 120.456 - 20 =
        /// 100.456 becomes "100.46" and then 100.46. ToString and Parse both use the current
        /// culture, so the round trip holds. Only SheetAmt and PaidAmt enter it; PayAmt and
        /// SmallAmt do not, and it has no setter.
        /// </summary>
        [Calc]
        [Desc( "未收金额" )]
        public Double NotPaidAmt
        {
            get { return double.Parse( ( SheetAmt - PaidAmt ).ToString( "f2" ) ); }
        }
        [Desc( "已收金额" )]
        public Double PaidAmt { get; set; }

        [Desc( "实收金额" )]
        public Double PayAmt { get; set; }

        [Desc( "抹零金额" )]
        public Double SmallAmt { get; set; }

        [Desc( "应付日期" )]
        public DateTime PayDate { get; set; }

        [Desc( "折扣" )]
        public Double Discount { get; set; }

        [Desc( "备注" )]
        public String Memo { get; set; }

        [Desc( "原单备注" )]
        public String SheetMemo { get; set; }

        /// <summary>
        /// BranchName is a plain stored property here, not derived from a join.
        /// </summary>
        [Desc( "机构名称" )]
        public string BranchName { get; set; }
    }
}
