/*
 * Maps one customer settlement line, which points through VoucherId at a source document whose
 * kind is read from the first two characters of that id. Joins bring in the Dict:RPFlag label, the
 * line's branch name and, from CustSheetStatus matched on VoucherId, the source document's
 * OperDate. Amounts are doubles, and the unpaid balance is computed in memory from SheetAmt and
 * PaidAmt, rounded to two decimals.
 */
using LanteTec.Model;
using PelmeRa.Model;
using System;
using System.Data.SqlClient;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// 客户结算单子表实体类
    /// </summary>
    [Desc("客户结算单子表")]
    [Table("CustSettleEntry")]
    [JoinTables(@" left join Dict:RPFlag b on b.Id=a.RPFlag
                   left join Branch d on d.Id = a.BranchId 
                   LEFT JOIN dbo.CustSheetStatus c ON a.VoucherId = c.SheetId")]
    public class CustSettleEntry : Entity
    {

        /// <summary>
        /// 流水号PK
        /// </summary>		
        private double _flowid;
        /// <summary>
        /// FlowId keys the line, and SheetId holds the CustSettle Id it belongs to.
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId
        {
            get { return _flowid; }
            set { _flowid = value; }
        }
        /// <summary>
        /// 单据编号
        /// </summary>		
        private string _sheetid;
        [Desc("单据编号")]
        public string SheetId
        {
            get { return _sheetid; }
            set { _sheetid = value; }
        }
        /// <summary>
        /// 机构编码
        /// </summary>		
        private string _branchid;
        /// <summary>
        /// Each line carries its own BranchId, separate from the header's, and it is joined to
        /// Branch for BranchName.
        /// </summary>
        [Desc("机构编码")]
        public string BranchId
        {
            get { return _branchid; }
            set { _branchid = value; }
        }
        /// <summary>
        /// 序号
        /// </summary>		
        private int _sequence;
        [Desc("序号")]
        public int Sequence
        {
            get { return _sequence; }
            set { _sequence = value; }
        }
        /// <summary>
        /// 收付标志
        /// </summary>		
        private int _rpflag;
        [Desc("收付标志")]
        public int RPFlag
        {
            get { return _rpflag; }
            set { _rpflag = value; }
        }
        /// <summary>
        /// 收付标志
        /// </summary>		
        [Desc("收付标志")]
        [Derive("b.Name")]
        public string RPFlagName { get; set; }

        /// <summary>
        /// 原始单号
        /// </summary>		
        private string _voucherid;
        [Desc("原始单号")]
        public string VoucherId
        {
            get { return _voucherid; }
            set { _voucherid = value; }
        }

        /// <summary>
        /// The VoucherId prefix picks the label: CF001 gives 客户费用单, SI001 gives 销售单, and an empty
        /// VoucherId gives 期初账款. An unlisted prefix or a NULL VoucherId matches no branch, and with
        /// no else the result is NULL.
        /// </summary>
        [Desc("业务类型")]
        [Derive(@" (case left(a.VoucherId,2)
                         when 'CF' then '客户费用单'
                         when 'CY' then '客户预收款单' 
                         when 'CS' then '客户结算单'   
                         when 'SI' then '销售单'     
                         when 'RI' then '销售退货单' 
                         when '' then '期初账款'                   
                    end) ")]
        public string SheetTypeName
        {
            get;
            set;
        }
        /// <summary>
        /// 单据金额==注：客户结算单和供应商结算单时使用
        /// </summary>		
        [Desc("单据金额")]
        [Derive("a.SheetAmt")]
        public double VoucherAmount
        {
            get;
            set;
        }

        /// <summary>
        /// 应付金额
        /// </summary>		
        private double _sheetamt;
        /// <summary>
        /// VoucherAmount is derived from this same a.SheetAmt column, so the two load equal values
        /// for a row.
        /// </summary>
        [Desc("应付金额")]
        public double SheetAmt
        {
            get { return _sheetamt; }
            set { _sheetamt = value; }
        }
        /// <summary>
        /// 已付金额
        /// </summary>		
        private double _paidamt;
        [Desc("已付金额")]
        public double PaidAmt
        {
            get { return _paidamt; }
            set { _paidamt = value; }
        }

        /// <summary>
        /// 未付金额
        /// </summary>		
        [Desc("未付金额")]
        [Calc]
        public double NotPaidAmt
        {
            // Subtracts PaidAmt from SheetAmt, formats the difference to two decimals, and parses
            // it back, which rounds it. For example, 100 - 33.333 = 66.667 becomes "66.67" and
            // then 66.67. Formatting and parsing both use the current culture, so the round trip
            // agrees with itself. The empty setter discards assignments.
            get { return double.Parse((SheetAmt - PaidAmt).ToString("f2")); }
            set
            {
            }
        }
        /// <summary>
        /// 实付金额
        /// </summary>		
        private double _payamt;
        [Desc("实付金额")]
        public double PayAmt
        {
            get { return _payamt; }
            set { _payamt = value; }
        }
        /// <summary>
        /// 抹零金额
        /// </summary>		
        private double _smallamt;
        [Desc("抹零金额")]
        public double SmallAmt
        {
            get { return _smallamt; }
            set { _smallamt = value; }
        }
        /// <summary>
        /// 应付日期
        /// </summary>		
        private DateTime _paydate;
        [Desc("应付日期")]
        public DateTime PayDate
        {
            get { return _paydate; }
            set { _paydate = value; }
        }

        /// <summary>
        /// OperDate is a string taken from CustSheetStatus for the source document, not a date of
        /// this line. It is NULL when no status row matches VoucherId.
        /// </summary>
        [Desc("制单日期")]
        [Derive(" c.OperDate ")]
        public string OperDate
        {
            get;
            set;
        }
        /// <summary>
        /// 折扣
        /// </summary>		
        private double _discount;
        [Desc("折扣")]
        public double Discount
        {
            get { return _discount; }
            set { _discount = value; }
        }
        /// <summary>
        /// 备注
        /// </summary>		
        private string _memo;
        [Desc("备注")]
        public string Memo
        {
            get { return _memo; }
            set { _memo = value; }
        }
        /// <summary>
        /// 机构名称
        /// </summary>		
        [Desc("机构名称")]
        [Derive("d.Name")]
        public string BranchName { get; set; }
    }
}
