/*
 * Maps the header of a supplier settlement sheet onto the SupSettle table, aliased a, with its
 * lines in Details and a group of Calc properties that carry settlement settings beside the stored
 * columns. Unlike the advance-payment and statement sheets, there is no branch join: UserFilter
 * and the approval-stage subquery both use a.OperBranchId, and BranchId is only a Calc value. The
 * supplier alias d also feeds TaxNo, AccountNo, Bank, CashBankHolder and Addr. SheetPayAmt always
 * returns SheetAmt and ignores writes. RedStateName gives labels for RedState '0' and '1'; any
 * other value, null included, falls to the third label.
 */
using LanteTec.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRa.Model
{
    /// <summary>
    /// 供应商结算单主表
    /// </summary>
    [Desc("供应商结算单主表"), Table("SupSettle"),
    UserFilter("a.OperBranchId"),
    JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Supplier d on d.Id = a.SupplierId 
                  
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
                                                                                                                            )"),
    OrderBy(" a.OperDate desc ")]
    public class SupSettle : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号"), PK]
        public string Id { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        [Desc("业务类型")]
        public string Type { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        [Desc("业务类型"), Derive("z.SheetName")]
        public string TypeName { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        [Desc("供应商"), Derive("d.Name")]
        public string SupplierName { get; set; }


        /// <summary>
        /// 付款方式
        /// </summary>
        [Desc("付款方式")]
        public string PayWay { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额")]
        public double SheetAmt { get; set; }
      
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人"), Derive("b.Name")]
        public string OperName { get; set; }
        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人"), Derive("f.Name")]
        public string ApproveOperName { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态"), CharBool]
        public bool ApproveFlag { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 税号
        /// </summary>
        [Desc("税号"),Derive("d.TaxNo")]
        public string TaxNo { get; set; }
        /// <summary>
        /// 账号
        /// </summary>
        [Desc("账号"), Derive("d.AccountNo")]
        public string AccountNo { get; set; }
        /// <summary>
        /// 开户行
        /// </summary>
        [Desc("开户行"),Derive("d.Bank")]
        public string Bank { get; set; }
        /// <summary>
        /// 开户人
        /// </summary>
        [Desc("开户人"), Derive("d.CashBankHolder")]
        public string CashBankHolder { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        [Desc("地址"), Derive("d.Addr")]
        public string Addr { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核"), Derive(@"case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        /// <summary>
        /// 结账日期
        /// </summary>
        [Desc("结账日期")]
        public DateTime SettleDate { get; set; }

        /// <summary>
        /// 本次付款金额
        /// </summary>
        [Desc("本次付款金额"),Calc]
        public double SheetPayAmt { get { return SheetAmt; } set { } }

        /// <summary>
        /// 红冲状态
        /// </summary>
        [Desc("红冲状态")]
        public string RedState { get; set; }
        /// <summary>
        /// 红冲状态
        /// </summary>
        [Desc("红冲状态"), Derive("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]
        public string RedStateName { get; set; }
        /// <summary>
        /// 红冲单据
        /// </summary>
        [Desc("红冲单据")]
        public string RedSheetId { get; set; }

        /// <summary>
        /// 供应商结算单子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<SupSettleEntry> Details
        {
            // Lines come from SupSettleEntry through GetChildren with the key "Details", matching
            // this property's name, and OneToMany names SheetId as the child column used for the
            // link. Each line points at a source sheet through VoucherId and carries that sheet's
            // payable, paid and paying amounts.
            get { return GetChildren<SupSettleEntry>("Details"); }
        }

        // Calc with no SQL expression in this class, so its value is only what code assigns on the
        // object; no shown member reads it.
        [Calc, Desc("使用范围")]
        public string BranchFlag { get; set; }

        // A Calc value here, not a stored column as in SupAdvPayment and SupStatement; this
        // class's attributes filter and match approval stages by a.OperBranchId instead.
        [Calc, Desc("指定机构")]
        public string BranchId { get; set; }

        // A Calc DateTime, separate from SettleDate, which is the stored column; each line also
        // has its own PayDate.
        [Calc, Desc("本次结算日期")]
        public DateTime PayDate { get; set; }

        // Kept as a string, not a DateTime like PayDate, so whoever sets it also chooses its
        // format.
        [Calc, Desc("上次结算日期")]
        public string LastPayDate { get; set; }

        // Calc value that nothing in the shown code derives; as a string auto-property it stays
        // null until assigned.
        [Calc, Desc("经营方式")]
        public string SellWay { get; set; }

        // Calc string for the settlement mode, assigned rather than computed, like LblSettleDay
        // and SettleDay below.
        [Calc, Desc("结算方式")]
        public string SettleFlag { get; set; }

        // Per its label it holds either a number of settlement days or a closing day; nothing in
        // this class tells which applies.
        [Calc, Desc("结算天数或者结账日")]
        public string LblSettleDay { get; set; }

        // A string although its label names a quantity, so numeric use needs parsing; like the
        // rest of this Calc group it starts null.
        [Calc, Desc("结算数量")]
        public string SettleDay { get; set; }
    }
}
