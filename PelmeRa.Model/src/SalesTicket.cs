/*
 * Maps the header of a sales sheet onto the SalesTicket table, aliased a, in the same shape as the
 * sales return header. It adds joins for customer region and trade, payment method, and the
 * branch's phone and address. SheetQty sums SalesQty and PresentQty over SalesTicketEntry rows,
 * with nulls as 0, and the approval stage resolves through the same branch-or-parent template
 * lookup. The settlement method is kept twice: the sheet's own SettleFlag column is read into
 * _settleFlag, the customer's SettleFlag into _CSettleFlag, and the public SettleFlag property
 * chooses between them. PayStatus reads 0 when the CustSheetStatus join yields no value.
 */
using System;

using System.Collections.Generic;

using System.Linq;




using LanteTec.Model;

namespace PelmeRa.Model

{
    /// <summary>

    /// 销售单主表

    /// </summary>

    [Table("SalesTicket")]

    [UserFilter("a.BranchId;a.BranchId:a.ApproveFlag='1'")]

    [Desc("销售单主表")]

    [JoinTables(

            @" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.ApproveOper 
                   left join Branch d on d.Id = a.BranchId 
                   left join Customer e on e.Id = a.CustomerId
                   left join CustomerRegion cr on e.CustomerRegionId = cr.Id
                   left join CustomerTrade ct on e.CustomerTradeId = ct.Id
                   left join Operator f on f.Id = a.SalesMan 
                   left join Payment x on x.Id = a.PayWay
                   left join Dict:SheetType z on z.Id = a.Type  
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                   left join CustSheetStatus cs ON cs.SheetId = a.Id 
                   left join (SELECT SheetId,SUM(isnull(SalesQty,0))+SUM(isnull(PresentQty,0)) as SheetQty FROM SalesTicketEntry  GROUP BY SheetId) t on t.SheetId = a.Id
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.BranchId 
                                                                                                                            )"
        )]

    [OrderBy(" a.OperDate desc ")]

    public class SalesTicket : Entity

    {

        /// <summary>

        /// 单据编号

        /// </summary>

        [PK]

        [Desc("单据编号")]

        public String Id { get; set; }



        /// <summary>

        /// 单据类型

        /// </summary>

        [Desc("单据类型")]

        public String Type { get; set; }

        /// <summary>

        /// 打印次数

        /// </summary>

        [Desc("打印次数")]

        public Int32 PrintCount { get; set; }



        /// <summary>

        /// 单据类型

        /// </summary>

        [Derive("z.Name")]

        [Desc("单据类型")]

        public String TypeName { get; set; }



        /// <summary>

        /// 仓库

        /// </summary>

        [Desc("仓库")]

        public String BranchId { get; set; }



        /// <summary>

        /// 仓库

        /// </summary>

        [Derive("d.Name")]

        [Desc("仓库")]

        public String BranchName { get; set; }



        /// <summary>

        /// 联系电话

        /// </summary>

        [Derive("d.Tel")]

        [Desc("联系电话")]

        public String BranchTel { get; set; }



        /// <summary>

        /// 地址

        /// </summary>

        [Derive("d.Addr")]

        [Desc("地址")]

        public String BranchAddr { get; set; }

        /// <summary>

        /// 客户编码

        /// </summary>

        [Desc("客户编码")]

        public String CustomerId { get; set; }



        /// <summary>

        /// 客户

        /// </summary>

        [Derive("e.Name")]

        [Desc("客户")]

        public String CustomerName { get; set; }



        /// <summary>

        /// 客户区域编码

        /// </summary>

        [Derive("e.CustomerRegionId")]

        [Desc("客户区域编码")]

        public String CustomerRegionId { get; set; }



        /// <summary>

        /// 客户区域

        /// </summary>

        [Derive("cr.Name")]

        [Desc("客户区域")]

        public String CustomerRegionName { get; set; }



        /// <summary>

        /// 客户特性编码

        /// </summary>

        [Derive("e.CustomerTradeId")]

        [Desc("客户特性编码")]

        public String CustomerTradeId { get; set; }



        /// <summary>

        /// 客户特性

        /// </summary>

        [Derive("ct.Name")]

        [Desc("客户特性")]

        public String CustomerTradeName { get; set; }



        /// <summary>

        /// 信用额度

        /// </summary>

        [Derive("e.CreditLine")]

        [Desc("信用额度")]

        public String CreditLine { get; set; }



        /// <summary>

        /// 业务员

        /// </summary>

        [Desc("业务员")]

        public String SalesMan { get; set; }



        /// <summary>

        /// 业务员

        /// </summary>

        [Derive("f.Name")]

        [Desc("业务员")]

        public String SalesManName { get; set; }



        /// <summary>

        /// 原始单号

        /// </summary>

        [Desc("原始单号")]

        public String VoucherId { get; set; }



        /// <summary>

        /// 单据金额

        /// </summary>

        [Desc("单据金额")]

        public Double Amount { get; set; }



        /// <summary>

        /// 单据行费

        /// </summary>

        [Desc("单据行费")]

        public Double IndustryAmt { get; set; }

        /// <summary>

        /// 订金金额

        /// </summary>

        [Desc("订金金额")]

        public Double DepositAmt { get; set; }



        /// <summary>

        /// 税额

        /// </summary>

        [Desc("税额")]

        public Double TaxAmt { get; set; }



        /// <summary>

        /// 付款日期

        /// </summary>

        [Desc("付款日期")]

        public DateTime PayDate { get; set; }



        /// <summary>

        /// 付款方式

        /// </summary>

        [Desc("付款方式")]

        public String PayWay { get; set; }



        /// <summary>

        /// 付款方式

        /// </summary>

        [Derive("x.Name")]

        [Desc("付款方式")]

        public String PayWayName { get; set; }







        /// <summary>

        /// 制单人

        /// </summary>

        [Desc("制单人")]

        public String OperId { get; set; }



        /// <summary>

        /// 制单人

        /// </summary>

        [Derive("b.Name")]

        [Desc("制单人")]

        public String OperName { get; set; }



        /// <summary>

        /// 制单日期

        /// </summary>

        [Desc("制单日期")]

        public DateTime OperDate { get; set; }



        /// <summary>

        /// 制单机构

        /// </summary>

        [Desc("制单机构")]

        public String OperBranchId { get; set; }





        /// <summary>

        /// 审核人

        /// </summary>

        [Desc("审核人")]

        public String ApproveOper { get; set; }



        /// <summary>

        /// 审核人

        /// </summary>

        [Derive("c.Name")]

        [Desc("审核人")]

        public String ApproveOperName { get; set; }



        /// <summary>

        /// 审核日期

        /// </summary>

        [Desc("审核日期")]

        public DateTime ApproveDate { get; set; }



        /// <summary>

        /// 审核状态

        /// </summary>

        [CharBool]

        [Desc("审核状态")]

        public Boolean ApproveFlag { get; set; }



        /// <summary>

        /// 备注

        /// </summary>

        [Desc("备注")]

        public String Memo { get; set; }





        /// <summary>

        /// 多级审核

        /// </summary>

        [Desc("多级审核")]

        public String StageId { get; set; }



        /// <summary>

        /// 多级审核

        /// </summary>

        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]

        [Desc("多级审核")]

        public String StageName { get; set; }



        /// <summary>

        /// 收货地址

        /// </summary>

        [Desc("收货地址")]

        public String Address { get; set; }



        /// <summary>

        /// 物流单号

        /// </summary>

        [Desc("物流单号")]

        public String LogisticsId { get; set; }



        /// <summary>

        /// 客户结算方式

        /// </summary>

        [Derive("e.SettleFlag")]

        [Desc("客户结算方式")]

        public String _CSettleFlag { get; set; }



        /// <summary>

        /// 销售单结算方式

        /// </summary>

        [Column("SettleFlag")]

        [Desc("销售单结算方式")]

        public String _settleFlag { get; set; }



        /// <summary>

        /// 结算方式

        /// </summary>

        [Calc]

        [Desc("结算方式")]

        public String SettleFlag { 

            // Reading prefers the value stored on the sheet and falls back to the customer's
            // setting only when the sheet's value is null or empty. Example: a customer with
            // SettleFlag "2" and a sheet column of null or "" yields "2". The same customer with a
            // sheet column of "1" yields "1". When both are empty, the result is whatever
            // _CSettleFlag holds, which may itself be null or empty.
            get {

                // IsNullOrEmpty treats a whitespace-only value such as " " as set. A blank-looking
                // sheet value therefore still overrides the customer's setting.
                if (string.IsNullOrEmpty(_settleFlag)) {

                    // The customer's setting comes from e.SettleFlag through the Customer join.
                    // The setter below never writes it, so from this property it can only be read.
                    return _CSettleFlag;

                } else {

                    // The sheet's explicit value wins even when it differs from the customer's
                    // current setting.
                    return _settleFlag;

                }

            } 

            // Writes go only to _settleFlag, which maps to the sheet's SettleFlag column.
            // _CSettleFlag and the customer's record are left untouched.
            set {

                // Assigning null or an empty string clears the sheet's value, so the next read
                // falls back to the customer's setting. Assigning the value just read copies the
                // customer's setting onto the sheet. From then on, the sheet keeps that value even
                // if the customer's setting changes.
                _settleFlag = value;

            } 

        }



        /// <summary>

        /// 结算状态

        /// </summary>

        [Derive("isnull(cs.PayStatus,0)")]

        [Desc("结算状态")]

        public String PayStatus { get; set; }



        /// <summary>

        /// 结算状态

        /// </summary>

        [Derive("CASE cs.PayStatus WHEN 0 THEN '未结算' WHEN 1 THEN '部分结算' WHEN 2 THEN '已结算' ELSE '未结算' END")]

        [Desc("结算状态")]

        public String PayStatusName { get; set; }



        /// <summary>

        /// 红冲状态

        /// </summary>

        [Desc("红冲状态")]

        public String RedState { get; set; }



        /// <summary>

        /// 红冲状态

        /// </summary>

        [Derive("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]

        [Desc("红冲状态")]

        public String RedStateName { get; set; }



        /// <summary>

        /// 红冲单据

        /// </summary>

        [Desc("红冲单据")]

        public String RedSheetId { get; set; }



        // Child rows are SalesTicketEntry records whose SheetId matches this sheet's Id. SheetQty
        // is filled from a SQL aggregate over the same table, and nothing in this class recomputes
        // it from this list. Example: rows with SalesQty 10 and 4, and PresentQty 2 and null, load
        // SheetQty as 10 + 4 + 2 + 0 = 16.
        [OneToMany("SheetId")]

        public List<SalesTicketEntry> Details {

            // The list is held by the Entity base under the key "Details", the same literal the
            // setter passes. The two strings must stay identical for a read to see what was
            // written.
            get { return GetChildren<SalesTicketEntry>("Details"); }

            // Replacing the rows does not touch Amount, IndustryAmt, TaxAmt, DepositAmt or
            // PreDepositAmt, which are stored header values. Nothing in this class derives them
            // from Details, and TotalAccount, though marked Calc, is also a plain stored property
            // that nothing here computes.
            set { SetChildren("Details", value); }

        }





        /// <summary>

        /// 联系人

        /// </summary>

        [Derive("e.Linkman")]

        [Desc("联系人")]

        public String CustomerLinkman { get; set; }



        /// <summary>

        /// 联系电话

        /// </summary>

        [Derive("e.Tel")]

        [Desc("联系电话")]

        public String CustomerTel { get; set; }



        /// <summary>

        /// 手机号码

        /// </summary>

        [Derive("e.Mobile")]

        [Desc("手机号码")]

        public String CustomerMobile { get; set; }



        /// <summary>

        /// 以往欠款

        /// </summary>

        [Desc("以往欠款")]

        public Double UnpaidAccount { get; set; }



        /// <summary>

        /// 总欠款

        /// </summary>

        [Calc]

        [Desc("总欠款")]

        public Double TotalAccount { get; set; }





        /// <summary>

        /// 单据摘要编码

        /// </summary>

        [Desc("单据摘要编码")]

        public String DocumentSummaryId { get; set; }



        /// <summary>

        /// 单据摘要

        /// </summary>

        [Derive("ds.Name")]

        [Desc("单据摘要")]

        public String DocumentSummaryName { get; set; }



        /// <summary>

        /// 预收账款

        /// </summary>

        [Desc("预收账款")]

        public Double PreDepositAmt { get; set; }



        /// <summary>

        /// 是否门店创建

        /// </summary>

        [Desc("是否门店创建")]

        public String IsPosCreate { get; set; }



        /// <summary>

        /// 单据数量

        /// </summary>

        [Derive("t.SheetQty")]

        [Desc("单据数量")]

        public Double SheetQty { get; set; }



        /// <summary>

        /// 18位重量单价码

        /// </summary>

        [Desc("18位重量单价码")]

        [Calc]

        public String TextItemNo { get; set; }

    }

}
