/*
 * Maps the header of a settlement sheet with an allied-operation supplier, holding its type,
 * supplier, amounts, settlement and operation dates, approval state and red-reversal state. Stored
 * columns sit beside display values that the Derive expressions read from joined tables: operator
 * and approver names, sheet-type name, supplier bank details and the current multi-level approval
 * stage name. Its two child lists are linked back through their SheetId column. A group of
 * Calc-flagged properties ends the class, and rows are ordered newest OperDate first.
 */
using LanteTec;
using LanteTec.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using PelmeRa.Model.Account;

namespace PelmeRa.Model
{
    /// <summary>
    /// 联营供应商结算单主表
    /// </summary>
    [Desc("联营供应商结算单主表")]
    [Table("AlliedSupSettle")]
    [UserFilter("a.OperBranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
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
                                                                                                                            )")]
    [OrderBy(" a.OperDate desc ")]
    public class AlliedSupSettle : Entity
    {
        [PK, Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }
        [Desc("单据类型"), Derive("z.SheetName")]
        public string TypeName { get; set; }

        [Desc("供应商编码")]
        public string SupplierId { get; set; }
        [Desc("供应商"), Derive("d.Name")]
        public string SupplierName { get; set; }

        [Desc("单据金额")]
        public double SheetAmt { get; set; }

        [Desc("结算日期")]
        public DateTime SettleDate { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人"), Derive("b.Name")]
        public string OperName { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人"), Derive("f.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("审核状态"),CharBool]
        public bool ApproveFlag { get; set; }
        // The join's m subquery matches this value against SeqNum, and only for rows with
        // StatusFlag '1' and SheetType equal to Type. The row's BranchId must equal the operating
        // branch's ParentId when that branch's Property is '9', or otherwise the branch's own Id.
        // So a sheet from a branch with Property '9' uses its parent branch's approval stages.
        [Desc("多级审核")]
        public string StageId { get; set; }

        // Once ApproveFlag is 1 this always reads '已审核'; before that it is the matched stage's
        // name, or null when no stage row matched StageId.
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [Desc("本次付款金额")]
        public double SheetPayAmt { get; set; }

        [Desc("付款方式")]
        public string PayWay { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("开户行"), Derive("d.Bank")]
        public string Bank { get; set; }

        [Desc("税号"), Derive("d.TaxNo")]
        public string TaxNo { get; set; }

        [Desc("地址"), Derive("d.Addr")]
        public string Addr { get; set; }

        [Desc("账号"), Derive("d.AccountNo")]
        public string AccountNo { get; set; }

        [Desc("红冲状态")]
        public string RedState { get; set; }
        // '0' gives '未红冲', '1' gives '已红冲', and any other value, null included, falls to the else
        // branch '红冲'.
        [Desc("红冲状态"), Derive("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]
        public string RedStateName { get; set; }

        [Desc("红冲单据")]
        public string RedSheetId { get; set; }

        // Returns the lines whose SheetId points at this sheet, held under the key "Details";
        // there is no setter here, unlike on BOM or ConsignSupSettle.
        [OneToMany("SheetId")]
        public List<AlliedSupSettleEntry> Details
        {
            get
            {
                return GetChildren<AlliedSupSettleEntry>("Details");
            }
        }

        // A second child list, also linked by SheetId but kept under its own key "Details2".
        [OneToMany("SheetId")]
        public List<AlliedSupSettleExtra> Details2
        {
            get
            {
                return GetChildren<AlliedSupSettleExtra>("Details2");
            }
        }

        // The properties from here down are flagged Calc and have no Derive expression; note that
        // LastPayDate is a string while PayDate is a DateTime.
        [Calc, Desc("使用范围")]
        public string BranchFlag { get; set; }
        [Calc, Desc("指定机构")]
        public string BranchId { get; set; }
        [Calc, Desc("本次结算日期")]
        public DateTime PayDate { get; set; }
        [Calc, Desc("上次结算日期")]
        public String LastPayDate { get; set; }
        [Calc, Desc("经营方式")]
        public string SellWay { get; set; }
        [Calc, Desc("结算方式")]
        public string SettleFlag { get; set; }
        [Calc, Desc("结算天数或者结账日")]
        public string LblSettleDay { get; set; }
        [Calc, Desc("结算数量")]
        public string SettleDay { get; set; }
        
    }
}
