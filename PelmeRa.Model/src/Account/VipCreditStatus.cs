/*
 * Tracks one member credit sheet per SheetId: the amount owed, the amount paid, and the pay flag
 * and date. Left joins under aliases d, e, z and r let the Derive members show the member, branch,
 * sheet-template and receipt/payment dictionary names. Rows are ordered newest first by OperDate.
 */
using System;
using LanteTec.Model;
using System.Xml.Serialization;

namespace PelmeRa.Model.Account
{
    [Table("VipCreditStatus")]
    [Desc("会员挂账单据状态表")]
    [OrderBy(" a.OperDate desc ")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Vip d on d.Id = a.VipId 
                   left join Branch e on e.Id = a.BranchId 
                   left join SysSheetTemplate z on z.SheetType = a.SheetType 
                   left join Dict:RPFlag r on r.Id = a.RPFlag ")]
    [UserFilter("a.BranchId")]
    public class VipCreditStatus : Entity
    {

        [PK]
        [Desc("单据编号")]
        public string SheetId { get; set; }
        [Desc("单据类型")]
        public string SheetType { get; set; }
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string SheetTypeName { get; set; }
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Derive("e.Name")]
        public string BranchName { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        [Desc("会员卡号")]
        public string VipId { get; set; }
        [Desc("会员名称")]
        [Derive("d.Name")]
        public string VipName { get; set; }
        /// <summary>
        /// Held as an int here, whereas VipSettleEntry keeps its RPFlag as a string such as '+' or
        /// '-'.
        /// </summary>
        [Desc("收付标志")]
        public int RPFlag { get; set; }
        /// <summary>
        /// The receipt or payment label of RPFlag, from the RPFlag dictionary.
        /// </summary>
        [Desc("收付标志")]
        [Derive("r.Name")]
        public string RPFlagName { get; set; }
        [Desc("单据金额")]
        public double CreditAmt { get; set; }
        [Desc("已付金额")]
        public double PaidAmt { get; set; }
        [Desc("实付金额")]
        [CharBool()]
        public bool PayStatus { get; set; }
        [Desc("付款日期")]
        public DateTime PayDate { get; set; }
        [Desc("业务员")]
        public string SalesMan { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
    }
     

   

}
