/*
 * Maps one row of the CustSheetStatus table, aliased a, together with names pulled in by left
 * joins. Each Derive property reads a column from one of the joined aliases, so it is filled only
 * when a query builds those joins. The class is marked with a UserFilter on a.BranchId and orders
 * rows by OperDate, newest first. Plain properties are stored fields that simply hold what was
 * loaded or set.
 */
using LanteTec.Model;
using PelmeRa.Model;
using System;
using System.Data.SqlClient;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// 客户单据状态表实体类
    /// </summary>
    [Desc("客户单据状态表")]
    [Table("CustSheetStatus")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Customer d on d.Id = a.CustomerId 
                   left join Branch e on e.Id = a.BranchId 
                   left join SysSheetTemplate z on z.SheetType = a.SheetType 
                   left join Dict:RPFlag r on r.Id = a.RPFlag ")]
    [OrderBy(" a.OperDate desc ")]
    public class CustSheetStatus : Entity
    {
        /// <summary>
        /// 单据编号PK
        /// </summary>		
        private string _sheetid;
        /// <summary>
        /// Matched against CustSettleEntry.VoucherId.
        /// </summary>
        [PK]
        [Desc("单据编号")]
        public string SheetId
        {
            get { return _sheetid; }
            set { _sheetid = value; }
        }
        /// <summary>
        /// 单据类型
        /// </summary>		
        private string _sheettype;
        /// <summary>
        /// Joined to SysSheetTemplate on SheetType to fill SheetTypeName; a type with no template
        /// gives a null name, and two templates with the same type would repeat the row.
        /// </summary>
        [Desc("单据类型")]
        public string SheetType
        {
            get { return _sheettype; }
            set { _sheettype = value; }
        }
        /// <summary>
        /// 单据类型
        /// </summary>		
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string SheetTypeName { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>		
        private string _branchid;
        /// <summary>
        /// The same column feeds the Branch join behind BranchName and the UserFilter, so changing
        /// its meaning affects both naming and row filtering.
        /// </summary>
        [Desc("机构编码")]
        public string BranchId
        {
            get { return _branchid; }
            set { _branchid = value; }
        }
        /// <summary>
        /// 机构名称
        /// </summary>		
        [Desc("机构名称")]
        [Derive("e.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>		
        private DateTime _operdate;
        /// <summary>
        /// Lists come back in descending order of this date, so the latest sheet is first.
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate
        {
            get { return _operdate; }
            set { _operdate = value; }
        }
        /// <summary>
        /// 客户编码
        /// </summary>		
        private string _customerid;
        /// <summary>
        /// Resolves CustomerName through the Customer join; a code with no customer row still
        /// loads, with a null name.
        /// </summary>
        [Desc("客户编码")]
        public string CustomerId
        {
            get { return _customerid; }
            set { _customerid = value; }
        }
        /// <summary>
        /// 客户名称
        /// </summary>		
        [Desc("客户名称")]
        [Derive("d.Name")]
        public string CustomerName { get; set; }

        /// <summary>
        /// 收付标志
        /// </summary>		
        private int _rpflag;
        /// <summary>
        /// RPFlagName is its label in the RPFlag dictionary.
        /// </summary>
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
        [Derive("r.Name")]
        public string RPFlagName { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>		
        private double _sheetamt;
        /// <summary>
        /// Stored as double, so totals over many sheets can drift by fractions of a cent.
        /// </summary>
        [Desc("单据金额")]
        public double SheetAmt
        {
            get { return _sheetamt; }
            set { _sheetamt = value; }
        }
        /// <summary>
        /// 已付金额
        /// </summary>		
        private double _paidamt;
        /// <summary>
        /// Also a double, with the same rounding limits as SheetAmt; the shown code does not tie it
        /// to SheetAmt.
        /// </summary>
        [Desc("已付金额")]
        public double PaidAmt
        {
            get { return _paidamt; }
            set { _paidamt = value; }
        }
        /// <summary>
        /// 实付金额
        /// </summary>		
        private bool _paystatus;
        /// <summary>
        /// Despite its label, this is a char-stored flag and not an amount.
        /// </summary>
        [Desc("实付金额")]
        [CharBool]
        public bool PayStatus
        {
            get { return _paystatus; }
            set { _paystatus = value; }
        }
        /// <summary>
        /// 付款日期
        /// </summary>		
        private DateTime _paydate;
        /// <summary>
        /// Not nullable, so a sheet whose payment date was never set holds DateTime.MinValue in the
        /// object.
        /// </summary>
        [Desc("付款日期")]
        public DateTime PayDate
        {
            get { return _paydate; }
            set { _paydate = value; }
        }
        /// <summary>
        /// 折扣
        /// </summary>		
        private double _discount;
        /// <summary>
        /// No range is enforced here; the value is kept exactly as loaded or set.
        /// </summary>
        [Desc("折扣")]
        public double Discount
        {
            get { return _discount; }
            set { _discount = value; }
        }
        /// <summary>
        /// 业务员
        /// </summary>		
        private string _salesman;
        /// <summary>
        /// Free text; it is not joined to Operator or any other table.
        /// </summary>
        [Desc("业务员")]
        public string SalesMan
        {
            get { return _salesman; }
            set { _salesman = value; }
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
    }
}
