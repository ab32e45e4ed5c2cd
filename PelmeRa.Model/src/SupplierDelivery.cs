/*
 * Header of a direct-delivery order from table SupplierDelivery (alias a), with order clause
 * OperDate descending. Joins resolve names for creator, salesman, approver and canceller (four
 * aliases over Operator), the supplier, the sheet template by Type, three Dict: lookups and the
 * current approval stage; unlike ReceivingCostAdjust, the stage's branch is derived from
 * OperBranchId, and a Property '9' branch resolves to its ParentId. StageName shows 已审核 once
 * ApproveFlag is 1, else the stage name. SupplierAddr joins mobile and address with two spaces.
 * Details exposes the line items and TsStatus turns approval, cancellation and ValidityDate into a
 * status text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 直配订单主表
    /// </summary>
    [DescAttribute("直配订单主表")]
    [TableAttribute("SupplierDelivery")]
    [JoinTablesAttribute(" left join Operator b on b.Id = a.OperId \r\n                   left join Operator c on c.Id = a.SalesMan \r\n                   left join Supplier d on d.Id = a.SupplierId \r\n                   left join Operator f on f.Id = a.ApproveOper \r\n                   left join Operator g on g.Id = a.CancelOper \r\n                   left join SysSheetTemplate z on z.SheetType = a.Type\r\n                   left join Dict:SaleWay x on x.Id = a.SaleWay\r\n                   left join Dict:ReceiveStatus_Pm y on y.Id = a.ReceiveStatus \r\n                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId\r\n                   left join (\r\n                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag \r\n                                  from MultipleApproveFlow mf \r\n                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID\r\n                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID \r\n                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( \r\n                                                                                                                            select case when Property = '9' then ParentId else Id end \r\n                                                                                                                              from Branch \r\n                                                                                                                             where Id = a.OperBranchId \r\n                                                                                                                            )")]
    [OrderByAttribute(" a.OperDate desc ")]
    public class SupplierDelivery : LanteTec.Model.Entity
    {
        #region 单据编号 [Id]
        /// <summary>
        /// 单据编号
        /// </summary>
        [PKAttribute]
        [DescAttribute("单据编号")]
        public string Id { get; set; }
        #endregion

        #region 单据类型标识
        /// <summary>
	    /// 单据类型标识
	    /// </summary>
        [DescAttribute("单据类型")]			
		public string Type {get; set;}
        #endregion

        #region 单据类型
        /// <summary>
        /// 单据类型
        /// </summary>
        [DeriveAttribute("z.SheetName")]
        [DescAttribute("单据类型")]
        public string TypeName { get; set; }
        #endregion

        #region 外部单号
        /// <summary>
        /// 外部单号
        /// </summary>
        [DescAttribute("原始单据编号")]
        public string VoucherId { get; set; }
        #endregion
        #region 供应商编码
        /// <summary>
        /// 供应商Id
        /// </summary>
        [DescAttribute("供应商编码")]
        public string SupplierId { get; set; }
        #endregion
        #region 供应商
        /// <summary>
        /// 供应商
        /// </summary>
        [DeriveAttribute("d.Name")]
        [DescAttribute("供应商")]
        public string SupplierName { get; set; }
        #endregion
        #region 业务员代码
        /// <summary>
        /// 业务员代码
        /// </summary>
        [DescAttribute("业务员")]
        public string SalesMan { get; set; }
        #endregion
        #region 业务员
        /// <summary>
        /// 业务员
        /// </summary>
        [DeriveAttribute("c.Name")]
        [DescAttribute("业务员")]
        public string SalesManName { get; set; }

        #endregion
        #region 经销方式
        /// <summary>
	    /// 经销方式
	    /// </summary>
        [DescAttribute("经销方式")]
        public string SaleWay {get; set;}
        #endregion
        #region 经销方式名称
        /// <summary>
	    /// 经销方式
	    /// </summary>
        [DeriveAttribute("x.Name")]
        [DescAttribute("经销方式")]
        public string SaleWayName { get; set; }
        #endregion
        #region 收货期限
        /// <summary>
	    /// 收货期限
	    /// </summary>
        [DescAttribute("收货期限")]
        public DateTime ValidityDate {get; set;}
        #endregion
        #region 订金金额
        /// <summary>
	    /// 订金金额
	    /// </summary>
        [DescAttribute("订金金额")]			
		public double DepositAmt {get; set;}
        #endregion
        #region 供应商订单金额
        /// <summary>
	    /// 供应商订单金额
	    /// </summary>
        [DescAttribute("单据金额")]			
		public double Amount {get; set;}
        #endregion
        #region 收货状态
        /// <summary>
	    /// 收货状态
	    /// </summary>
        [DescAttribute("收货状态")]
        public string ReceiveStatus {get; set;}
        #endregion
        #region 收货状态名称
        /// <summary>
	    /// 收货状态名称
	    /// </summary>
        [DeriveAttribute("y.Name")]
        [DescAttribute("收货状态")]
        public string ReceiveStatusName { get; set; }

        #endregion
        #region 制单人
        /// <summary>
        /// 制单人
        /// </summary>
        [DescAttribute("制单人")]
        public string OperId { get; set; }
        #endregion
        #region 制单人
        /// <summary>
        /// 制单人
        /// </summary>
        [DeriveAttribute("b.Name")]
        [DescAttribute("制单人")]
        public string OperName { get; set; }

        #endregion
        #region 制单时间
        /// <summary>
        /// 制单时间
        /// </summary>
        [DescAttribute("制单日期")]
        public DateTime OperDate { get; set; }
        #endregion
        #region 制单人机构
        /// <summary>
        /// 制单人机构
        /// </summary>
        [DescAttribute("制单机构")]
        public string OperBranchId { get; set; }
        #endregion
        #region 审核人
        /// <summary>
	    /// 审核人
	    /// </summary>
        [DescAttribute("审核人")]			
		public string ApproveOper {get; set;}
        #endregion
        #region 审核人
        /// <summary>
	    /// 审核人
	    /// </summary>
        [DeriveAttribute("f.Name")]
        [DescAttribute("审核人")]
        public string ApproveOperName { get; set; }
        #endregion
        #region 审核日期
        /// <summary>
	    /// 审核日期
	    /// </summary>
        [DescAttribute("审核日期")]			
		public DateTime ApproveDate {get; set;}
        #endregion
        #region 审核状态
        /// <summary>
	    /// 审核状态
	    /// </summary>
        [DescAttribute("审核状态")]
        [CharBoolAttribute]
        public bool ApproveFlag { get; set; }
        #endregion
        #region 生效状态
        /// <summary>
	    /// 生效状态
	    /// </summary>
        [DescAttribute("生效状态")]
        [CharBoolAttribute]
        public bool EffectFlag { get; set; }
        #endregion
        #region 终止人
        /// <summary>
        /// 终止人
        /// </summary>
        [DescAttribute("终止人")]
        public string CancelOper { get; set; }
        #endregion
        #region 终止人
        /// <summary>
        /// 终止人
        /// </summary>
        [DeriveAttribute("g.Name")]
        [DescAttribute("终止人")]
        public string CancelOperName { get; set; }
        #endregion
        #region 终止时间
        /// <summary>
        /// 终止时间
        /// </summary>
        [DescAttribute("终止日期")]
        public DateTime CancelDate { get; set; }
        #endregion
        #region 终止原因
        /// <summary>
	    /// 终止原因
	    /// </summary>
        [DescAttribute("终止原因")]			
		public string CancelReason {get; set;}
        #endregion
        #region 备注
        /// <summary>
	    /// 备注
	    /// </summary>
        [DescAttribute("备注")]			
		public string Memo {get; set;}
        #endregion
        #region 多级审核
        /// <summary>
	    /// 多级审核
	    /// </summary>
        [DescAttribute("多级审核")]			
		public string StageId {get; set;}
        #endregion
        #region 多级审核
        /// <summary>
	    /// 多级审核
	    /// </summary>
        [DeriveAttribute("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        [DescAttribute("多级审核")]
        public string StageName { get; set; }
        #endregion
        #region 单据摘要编码
        /// <summary>
        /// 单据摘要编码
        /// </summary>
        [DescAttribute("单据摘要编码")]
        public string DocumentSummaryId { get; set; }
        #endregion
        #region 单据摘要
        /// <summary>
        /// 单据摘要
        /// </summary>
        [DeriveAttribute("ds.Name")]
        [DescAttribute("单据摘要")]
        public string DocumentSummaryName { get; set; }
        #endregion
        #region 供应商电话/地址
        /// <summary>
        /// 供应商电话/地址
        /// </summary>
        [DeriveAttribute("d.Mobile + '  ' + d.Addr")]
        [DescAttribute("供应商电话/地址")]
        public string SupplierAddr { get; set; }
        #endregion
        /// <summary>
        ///关联表
        /// </summary>
        [OneToManyAttribute("SheetId")]
        public List<PelmeRa.Model.SupplierDeliveryEntry> Details
        {
            // Only a getter: entries can be read through this property but not assigned to it,
            // unlike ReceivingCostAdjust.Details.
            get
            {
                // Reads the children the base Entity keeps under "Details", linked by the SheetId
                // column named in OneToManyAttribute.
                return GetChildren<PelmeRa.Model.SupplierDeliveryEntry>("Details");
            }
        }
        /// <summary>
        /// 生效状态
        /// </summary>
        [CalcAttribute]
        [DescAttribute("生效状态")]
        public string TsStatus
        {
            // Worked out on every read from ApproveFlag, CancelOper and ValidityDate with nothing
            // stored, so an approved order turns from 已生效 to 已过期 on the day after ValidityDate
            // without any update to the row.
            get
            {
                // Unapproved sheets keep 未生效 (not in effect) whatever their cancel operator or
                // validity date.
                string tsStatus = "未生效";
                // Only an approved sheet is checked further for cancellation and expiry.
                if (BaseUtil.VarToBool(ApproveFlag))
                {
                    // Cancellation is checked before expiry: any non-null, non-empty CancelOper,
                    // even one made only of spaces, gives 已终止 though ValidityDate may already have
                    // passed.
                    if (CancelOper != null && CancelOper != "")
                    {
                        // Approved, then cancelled.
                        tsStatus = "已终止";
                    }
                    else
                    {
                        // DateTime.Today is midnight of the current day, so a deadline falling on
                        // today is still in effect: with today D, a ValidityDate of D 00:00 or
                        // later gives 已生效, while any time on D-1 gives 已过期.
                        if (BaseUtil.VarToDate(ValidityDate) < DateTime.Today)
                        {
                            // Approved, not cancelled, deadline before today.
                            tsStatus = "已过期";
                        }
                        else
                        {
                            // Approved, not cancelled, deadline today or later.
                            tsStatus = "已生效";
                        }
                    }
                }
                // The result is one of four texts: 未生效, 已终止, 已过期 or 已生效.
                return tsStatus;
            }
            // The setter discards any value, so assigning TsStatus changes nothing and the next
            // read recomputes the text from the fields above.
            set
            {
                
            }
        }
    }
}
