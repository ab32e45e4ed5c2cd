/*
 * Models a member settlement sheet as a header plus entry rows keyed back by SheetId. The header
 * holds the total to settle and the amount paid this time; each entry is one source voucher or an
 * opening balance. Each entry records what was owed, already paid, paid now, and written off as
 * small change. NotPaidAmt derives the open balance from the first two. The header also records
 * approval and red-reversal state, with RedSheetId naming the related reversal sheet.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using System.Xml.Serialization;

namespace PelmeRa.Model.Account
{
    [Table("VipSettle")]
    [Desc("会员结算单主表")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Vip d on d.Id = a.VipId 
                   left join Operator f on f.Id = a.ApproveOper ")]
    [OrderBy(" a.OperDate desc ")]
    [UserFilter("a.OperBranchId")]
    public class VipSettle : Entity
    {

        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("业务类型")]
        public string SheetType { get; set; }


        [Desc("会员卡号")]
        public string VipId { get; set; }

        [Desc("会员名称")]
        [Derive("d.Name")]
        public string VipName { get; set; }

        [Desc("单据金额")]
        public double SettleAmt { get; set; }

        [Desc("本次付款金额")]
        public double SheetPayAmt { get; set; }
         
        [Desc("付款方式")]
        public string PayWay { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }

        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }

        [Desc("审核人")]
        [Derive("f.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("审核状态")]
        [CharBool()]
        public bool ApproveFlag { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("红冲状态")]
        public string RedState { get; set; }

        /// <summary>
        /// '0' means not reversed and '1' means reversed. Any other value, null included, falls to
        /// the generic reversal label.
        /// </summary>
        [Desc("红冲状态")]
        [Derive("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]
        public string RedStateName { get; set; }

        [Desc("红冲单据")]
        public string RedSheetId { get; set; }

        //明细
        [OneToMany("SheetId")]
        public List<VipSettleEntry> Details
        {
            get { return GetChildren<VipSettleEntry>("Details"); }
        }
         
    }



    [Table("VipSettleEntry")]
    [Desc("会员结算单子表")]
    [JoinTables(@" left join Dict:RPFlag b on b.Id=a.RPFlag")]
    public class VipSettleEntry : Entity
    {

       


        [PK()]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编号")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("收付标志")]
        public string RPFlag { get; set; }

        [Desc("收付标志")]
        [Derive("b.Name")]
        public string RPFlagName { get; set; }

        /// <summary>
        /// Classifies each entry by RPFlag and VoucherId. '+' with a voucher id is a POS retail
        /// sheet and '-' with one is a POS return. A null or empty voucher id is an opening balance
        /// whatever the flag. A voucher id with any other flag matches no branch and gives null.
        /// </summary>
        [Desc("单据类型")]
        [Derive(@" (case 
                         when a.RPFlag='+' and (a.VoucherId is not null and a.VoucherId <> '') then 'POS零售单'
                         when a.RPFlag='-' and (a.VoucherId is not null and a.VoucherId <> '') then 'POS退货单'  
                         when (a.VoucherId is null or a.VoucherId = '') then '期初账款'                    
                    end) ")]
        public string SheetTypeName { get; set; }

        [Desc("原始单号")]
        public string VoucherId { get; set; }

        [Desc("应付金额")]
        public double CreditAmt { get; set; }

        [Desc("已付金额")]
        public double PaidAmt { get; set; }

        [Calc()]
        [Desc("未付金额")]
        public double NotPaidAmt {
            get {
                // Rounds the difference to two decimals by formatting with f2 and parsing the text
                // back. For example, 10.3 - 3.1 gives 7.200000000000001, which formats as 7.20 and
                // returns 7.2. Format and parse both use the current culture, so the round trip
                // agrees.
                return double.Parse((this.CreditAmt - this.PaidAmt).ToString("f2"));
            }
            // The setter discards any value, so NotPaidAmt always reflects CreditAmt and PaidAmt.
            set { }
        }

        [Desc("实付金额")]
        public double PayAmt { get; set; }

        [Desc("抹零金额")]
        public double SmallAmt { get; set; }

        [Desc("应付日期")]
        public DateTime PayDate { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("机构名称")]
        public string BranchName { get; set; }

    }

}
