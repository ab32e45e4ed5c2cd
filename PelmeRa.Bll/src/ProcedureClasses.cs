/*
 * Gathers parameter holders for many database procedures: checkout promotion lookups, sheet
 * approvals and cancellations, replenishment, report queries, voucher and settlement work, SMS
 * jobs and transit POS updates. Each class derives from StoredProc and names its procedure through
 * ProcAttribute. Its public fields carry the values, and it has no members beyond an empty
 * constructor. A caller sets the fields it needs on a new instance; strings left unset stay null
 * and numbers stay zero. Report query holders share one shape: the operator and grant flag, a date
 * range and filter strings, then the CurrentPage, PageSize and TotalSize integers.
 */
using System;
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 28.促销换购
    /// </summary>
    [ProcAttribute("Rm_Pr_Get_ItemByCheckOut")]
    public class GetItemByCheckOut : StoredProc
    {
        /// <summary>商品串</summary>
        public string ItemIdstr;
        /// <summary>
        /// Nothing in this class ties ItemQtystr to ItemIdstr. Any pairing of ids with quantities
        /// across the two strings must be kept by the caller.
        /// </summary>
        public string ItemQtystr;
        /// <summary>门店编码</summary>
        public string BranchId;
        /// <summary>会员编码</summary>
        public string VipId;
        /// <summary>提示消息</summary>
        public string Message;

        /// <summary>
        /// Message has no initializer and nothing in this class writes it, so it is null unless
        /// something outside assigns it.
        /// </summary>
        public GetItemByCheckOut()
        {
        }
    }

    [ProcAttribute("Pr_Pr_Check_Item")]
    public class PmCheckItem : StoredProc
    {
        /// <summary>检查单类型(T:主题方案，I:商品方案)</summary>
        public string CheckType;
        /// <summary>检查单编号</summary>
        public string CheckId;
        /// <summary>单据编号(主题方案或商品方案)</summary>
        public string SheetId;
        /// <summary>机构编码</summary>
        public string BranchId;
        /// <summary>会员分类</summary>
        public string VipClsId;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>开始时间</summary>
        public string BeginTime;
        /// <summary>结束时间</summary>
        public string EndTime;
        public PmCheckItem()
        {
        }
    }

    /// <summary>
    /// Shares BranchId, VipId, SumAmt and SumAmtNoPM with GetWholePBByCheckOut and adds two
    /// strings. Because the amounts are doubles, 0.1 + 0.2 is held as 0.30000000000000004 rather
    /// than exactly 0.3.
    /// </summary>
    [ProcAttribute("Rm_Pr_Get_WholePMByCheckOut")]
    public class GetWholePMByCheckOut : StoredProc
    {
        public string BranchId;
        public string VipId;
        public double SumAmt;
        public double SumAmtNoPM;
        public string PE;
        public string PB;
        public GetWholePMByCheckOut()
        {
        }
    }
    
    /// <summary>
    /// Has the same four fields as GetWholePMByCheckOut without its two extra strings, so one set
    /// of checkout totals can fill either holder.
    /// </summary>
    [ProcAttribute("Rm_Pr_Get_WholePBByCheckOut")]
    public class GetWholePBByCheckOut : StoredProc
    {
        public string BranchId;
        public string VipId;
        public double SumAmt;
        public double SumAmtNoPM;
        
        public GetWholePBByCheckOut()
        {
        }
    }

    /// <summary>
    /// Unlike most holders here, Begin_Date and End_Date are System.DateTime. An unset date is
    /// therefore DateTime.MinValue, not null, and a caller testing for a missing date must compare
    /// against that value.
    /// </summary>
    [ProcAttribute("Dm_Pr_Build_AutoReplement")]
    public class PAutoReplement : StoredProc
    {
        /// <summary>自动模式</summary>
        public string Mode;
        /// <summary>起始日期</summary>
        public System.DateTime Begin_Date;
        /// <summary>终止日期</summary>
        public System.DateTime End_Date;
        /// <summary>指定门店</summary>
        public string BranchIds;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>调拨单号</summary>
        public string SheetId;
        /// <summary>配送中心</summary>
        public string DCBranchId;

        /// <summary>
        /// BranchIds, SheetId and DCBranchId are plain strings, and this class fixes no separator
        /// or format for them.
        /// </summary>
        public PAutoReplement()
        {

        }
    }

    /// <summary>
    /// Four cancellation holders in this file share the same five string fields. CancelDate is a
    /// string, so its date format is left to whoever fills it.
    /// </summary>
    [ProcAttribute("Dm_Pr_Stop_EnquiryPromotion")]
    public class StopEnquiryPromotion : StoredProc
    {
        public string SheetId;
        public string CancelOper;
        public string CancelDate;
        public string CancelReason;
        /// <summary>
        /// Nothing in this class assigns Message, so it starts null.
        /// </summary>
        public string Message;

        public StopEnquiryPromotion()
        {
        }
    }

    /// <summary>
    /// Has the same layout as StopEnquiryPromotion; only the procedure string in the attribute
    /// differs.
    /// </summary>
    [ProcAttribute("Dm_Pr_Stop_EnquiryRequest")]
    public class StopEnquiryRequest : StoredProc
    {
         public string SheetId;
        public string CancelOper;
        public string CancelDate;
        public string CancelReason;
        public string Message;

        public StopEnquiryRequest()
        {
        }
    }

    /// <summary>
    /// This is the third holder with the five cancellation fields. They are declared again here
    /// rather than inherited, so an edit to one class leaves the others unchanged.
    /// </summary>
    [ProcAttribute("Dm_Pr_Stop_DeliveryReturnRequest")]
    public class StopDeliveryRequest : StoredProc
    {
        public string SheetId;
        public string CancelOper;
        public string CancelDate;
        public string CancelReason;
        public string Message;

        public StopDeliveryRequest()
        {
        }
    }

    /// <summary>
    /// The approval holders from here on mostly carry only SheetId, so the sheet number is the one
    /// value they hold. An instance left unset holds null.
    /// </summary>
    [ProcAttribute("Dm_Pr_Approve_EnquiryRequest")]
    public class ApproveEnquiryRequest : StoredProc
    {
        public string SheetId;

        public ApproveEnquiryRequest()
        {
        }
    }

    /// <summary>
    /// Adds Message beside SheetId. Nothing in this class writes Message.
    /// </summary>
    [ProcAttribute("Dm_Pr_Approve_Distribution")]
    public class ApproveDistribution : StoredProc
    {
        public string SheetId;
        public string Message;
        public ApproveDistribution()
        {
        }
    }
    /// <summary>
    /// This is a sheet-number-only holder like ApproveEnquiryRequest; its empty constructor leaves
    /// SheetId null until set.
    /// </summary>
    [ProcAttribute("Dm_Pr_Approve_Delivery")]
    public class ApproveDelivery : StoredProc
    {
        public string SheetId;

        public ApproveDelivery()
        {
        }
    }

    /// <summary>
    /// Like ApproveDelivery, this holder carries only SheetId, so the two can be filled the same
    /// way.
    /// </summary>
    [ProcAttribute("Dm_Pr_Approve_DeliveryDiff")]
    public class ApproveDeliveryDiff : StoredProc
    {
        public string SheetId;
        
        public ApproveDeliveryDiff()
        {
        }
    }

    /// <summary>
    /// Another SheetId-only approval; only the attribute string sets it apart from its neighbours.
    /// </summary>
    [ProcAttribute("Dm_Pr_Approve_DeliveryReceiving")]
    public class ApproveDeliveryReceiving : StoredProc
    {
        public string SheetId;

        public ApproveDeliveryReceiving()
        {
        }
    }

    /// <summary>
    /// SheetId is the only field; no operator or message field exists here to carry more data.
    /// </summary>
    [ProcAttribute("Dm_Pr_Approve_DeliveryReturning")]
    public class ApproveDeliveryReturning : StoredProc
    {
        public string SheetId;
        public ApproveDeliveryReturning()
        {
        }
    }

    /// <summary>
    /// The SheetId-only pattern repeats; a new field added here would not appear in the sibling
    /// approval holders.
    /// </summary>
    [ProcAttribute("Dm_Pr_Approve_DeliveryReturnReceiving")]
    public class ApproveDeliveryReturnReceiving : StoredProc
    {
        public string SheetId;

        public ApproveDeliveryReturnReceiving()
        {
        }
    }

    /// <summary>
    /// This is the fourth copy of the cancellation fields. None of these classes shares a base
    /// beyond StoredProc, so changing the field set in one is not reflected in the others.
    /// </summary>
    [ProcAttribute("Dm_Pr_Stop_TransferRequest")]
    public class StopTransferRequest : StoredProc
    {
        public string SheetId;
        public string CancelOper;
        public string CancelDate;
        public string CancelReason;
        public string Message;

        public StopTransferRequest()
        {
        }
    }

    /// <summary>
    /// This transfer approval holds only SheetId, matching the delivery approvals above.
    /// </summary>
    [ProcAttribute("Dm_Pr_Approve_TransferIn")]
    public class ApproveTransferIn:StoredProc
    {
        public string SheetId;

        public ApproveTransferIn()
        {
        }
    }

    /// <summary>
    /// Same shape as ApproveTransferIn; a caller approving both sides of a transfer fills SheetId
    /// on two separate instances.
    /// </summary>
    [ProcAttribute("Dm_Pr_Approve_TransferOut")]
    public class ApproveTransferOut : StoredProc
    {
        public string SheetId;

        public ApproveTransferOut()
        {
        }
    }

    /// <summary>
    /// SheetId is again the only value carried.
    /// </summary>
    [ProcAttribute("Dm_Pr_Approve_TransferDiff")]
    public class ApproveTransferDiff : StoredProc
    {
        public string SheetId;

        public ApproveTransferDiff()
        {
        }
    }

    /// <summary>
    /// 18.报表系统
    /// </summary>
    [ProcAttribute("Sys_Pr_Report_Init")]
    public class PReportInit : StoredProc
    {

        /// <summary>报表编码</summary>
        public string ReportId;
        /// <summary>
        /// ReportId is a string here, while the report query holders below use RptId. Code copying
        /// values between them must map one name to the other by hand.
        /// </summary>
        public PReportInit()
        {
        }
    }

    /// <summary>
    /// CurrentPage, PageSize and TotalSize start at 0 both through their initializers and through
    /// the int default, so the explicit = 0 changes nothing. OperSuperGrantFlag is a string, not a
    /// bool.
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_StorageReady")]
    public class PQueryRetailSend : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>单据编码</summary>
        public string SheetId;
        /// <summary>门店编码</summary>
        public string BranchId;
        /// <summary>门店地区</summary>
        public string BranchRegionId;
        /// <summary>导购员</summary>
        public string AssistantId;
        /// <summary>提货方式</summary>
        public string TakeType;
        /// <summary>送货方式</summary>
        public string SendStatus;
        /// <summary>配送中心</summary>
        public string DCBranchId;
        /// <summary>收货人</summary>
        public string Consignee;
        /// <summary>参考号</summary>
        public string VoucherId;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        public PQueryRetailSend()
        {

        }
    }

    /// <summary>
    /// ServesItemFlag, SheetSourceFlag and BusinessOrderNo take the codes listed in their
    /// summaries. Nothing here rejects a value outside those lists: setting BusinessOrderNo to 7
    /// simply holds the string 7.
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Retail")]
    public class PQueryRetail : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>单据编码</summary>
        public string SheetId;
        /// <summary>参考号</summary>
        public string VoucherId;
        /// <summary>门店编码</summary>
        public string BranchId;
        /// <summary>门店地区</summary>
        public string BranchRegionId;
        /// <summary>门店分类</summary>
        public string BranchClsId;
        /// <summary>商品分类</summary>
        public string ItemClsId;
        /// <summary>商品品牌</summary>
        public string ItemBrandId;
        /// <summary>商品编码</summary>
        public string ItemId;
        /// <summary>商品条码</summary>
        public string ItemBarcode;
        /// <summary>商品名称</summary>
        public string ItemName;
        /// <summary>服务类Y只查商品N只查服务类</summary>
        public string ServesItemFlag;
        /// <summary>收银员</summary>
        public string CashierId;
        /// <summary>会员卡号</summary>
        public string CardId;
        /// <summary>导购员</summary>
        public string AssistantId;
        /// <summary>取货状态</summary>
        public string PickUpState;
        /// <summary>付款情况</summary>
        public string PayFlag;
        /// <summary>销售方式</summary>
        public string Sellway;
        /// <summary>会员编码</summary>
        public string VipId;
        /// <summary>供应商编码</summary>
        public string SupplierId;
        /// <summary>商品事件</summary>
        public string LogInfo;
        /// <summary>备注事件</summary>
        public string Memo;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        /// <summary>
        /// These five strings follow the paging fields and have no summaries. Like the other
        /// filters, they are null until set.
        /// </summary>
        public string BeginDutyTime;
        public string EndDutyTime;
        public string DateType;
        public string CommType;
        public string ClsLevel;
        /// <summary>单据类型(0 全部单据 1 零售单2出货验货单 3分销单 4供应商联营结算单（非送货方式） 5供应商联营结算单（送货方式）  6异常单据)</summary>
        public string BusinessOrderNo;
        /// <summary>提货方式</summary>
        public string TakeType;
        /// <summary>送货方式</summary>
        public string SendStatus;
        /// <summary>配送中心</summary>
        public string DCBranchId;
        /// <summary>收货人</summary>
        public string Consignee;
        /// <summary>单据来源标志 N 门店 Y OMS配送中心</summary>
        public string SheetSourceFlag;
        public PQueryRetail()
        {

        }
    }

    /// <summary>
    /// The class carries two date pairs, BeginDate/EndDate and SDate/EDate, with matching
    /// summaries. They are separate fields, so setting one pair leaves the other null.
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Account ")]
    public class PQueryAccount : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>开始日期</summary>
        public string SDate;
        /// <summary>结束日期</summary>
        public string EDate;
        /// <summary>门店编码</summary>
        public string BranchId;
        /// <summary>供应商编码</summary>
        public string SupplierId;
        /// <summary>供应商名称</summary>
        public string SupplierName;
        /// <summary>往来单位编码</summary>
        public string CustomerId;
        /// <summary>往来单位名称</summary>
        public string CustomerName;
        /// <summary>联营门店编码</summary>
        public string AlliedShopId;
        /// <summary>联营门店名称</summary>
        public string AlliedShopName;
        /// <summary>单据编码</summary>
        public string SheetId;
        /// <summary>付款情况</summary>
        public string PayStatus;
        /// <summary>单据类型</summary>
        public string SheetType;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>
        /// These four filters are declared between CurrentPage and PageSize, so the paging fields
        /// are not grouped together in this class.
        /// </summary>
        public string VipId;
        public string VipName;
        public string SupplierRegionId;
        public string CustomerRegionId;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        public PQueryAccount()
        {

        }
    }

    /// <summary>
    /// ReportType is a string, so the codes 1 to 7 from its summary are set as text. For example,
    /// "4" selects the branch-plus-item summary.
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Purchase")]
    public class PQueryPurchase : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>供应商编码</summary>
        public string SupplierId;
        /// <summary>单据编码</summary>
        public string SheetId;
        /// <summary>门店编码</summary>
        public string BranchId;
        /// <summary>商品分类</summary>
        public string ItemClsId;
        /// <summary>商品品牌</summary>
        public string ItemBrandId;
        /// <summary>商品编码</summary>
        public string ItemId;
        /// <summary>商品条码</summary>
        public string ItemBarcode;
        /// <summary>分类级号</summary>
        public string ClsLevel;
        /// <summary>商品名称</summary>
        public string ItemName;
        /// <summary>门店地区</summary>
        public string BranchRegionId;
        /// <summary>报表类型[1:商品采购统计(按供应商+商品) 2:商品采购统计(按商品) 3:商品采购统计(按供应商) 4.商品采购统计(按门店+商品) 5.商品采购统计(按生产日期) 6.商品采购统计(按有效期) 7.商品采购统计(按门店+供应商+商品)]</summary>
        public string ReportType;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        public PQueryPurchase()
        {

        }
    }

    /// <summary>
    /// CustomerOperDate is a string like the date-range fields, so no date parsing happens in this
    /// class.
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Sales")]
    public class PQuerySales : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>往来单位编码</summary>
        public string CustomerId;
        /// <summary>门店编码</summary>
        public string BranchId;
        /// <summary>门店地区</summary>
        public string BranchRegionId;
        /// <summary>门店分类</summary>
        public string BranchClsId;
        /// <summary>商品分类</summary>
        public string ItemClsId;
        /// <summary>商品品牌</summary>
        public string ItemBrandId;
        /// <summary>商品编码</summary>
        public string ItemId;
        /// <summary>商品条码</summary>
        public string ItemBarcode;
        /// <summary>商品名称</summary>
        public string ItemName;
        /// <summary>往来单位地区</summary>
        public string CustomerRegionId;
        /// <summary>往来单位类型</summary>
        public string CustomerTradeId;
        /// <summary>业务部门</summary>
        public string DepartmentId;
        /// <summary>经办人员</summary>
        public string SalesMan;
        /// <summary>往来单位建档日期</summary>
        public string CustomerOperDate;
        /// <summary>
        /// Memo has no summary and sits just before the paging fields; it is null when unset.
        /// </summary>
        public string Memo;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        public PQuerySales()
        {

        }
    }

    /// <summary>
    /// StockQty is the only non-paging int here and defaults to 0. An unset instance therefore
    /// looks the same as one asking for a quantity of zero. UnsaleNum is a string even though its
    /// summary describes a numeric threshold.
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Stock")]
    public class PQueryStock : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>门店编码</summary>
        public string BranchId;
        /// <summary>门店地区</summary>
        public string BranchRegionId;
        /// <summary>门店分类</summary>
        public string BranchClsId;
        /// <summary>商品分类</summary>
        public string ItemClsId;
        /// <summary>商品品牌</summary>
        public string ItemBrandId;
        /// <summary>商品编码</summary>
        public string ItemId;
        /// <summary>商品条码</summary>
        public string ItemBarcode;
        /// <summary>商品名称</summary>
        public string ItemName;
        /// <summary>单据编码</summary>
        public string SheetId;
        /// <summary>批次编码</summary>
        public string BatchId;
        /// <summary>数量增减</summary>
        public string IOFlag;
        /// <summary>单据类型</summary>
        public string SheetType;
        /// <summary>调整原因</summary>
        public string AdjustReason;
        /// <summary>商品状态</summary>
        public string ItemStatus;
        /// <summary>供应商编码</summary>
        public string SupplierId;
        /// <summary>单据制单人</summary>
        public string MakeSheetOperId;
        /// <summary>库存状态</summary>
        public string SaleStatus;
        /// <summary>未销售数量大于等于</summary>
        public string UnsaleNum;
        /// <summary>库存条件</summary>
        public string Condition;
        /// <summary>库存数量</summary>
        public int StockQty = 0;
        /// <summary>数量变化原因</summary>
        public string IOReason;
        /// <summary>
        /// ValidDate, DisPreDayFlag and AroundBranchFlag have no summaries and are null until set.
        /// </summary>
        public string ValidDate;
        public string DisPreDayFlag;
        public string AroundBranchFlag;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        public PQueryStock()
        {

        }
    }

    /// <summary>
    /// This holder keeps two date ranges, BeginDate/EndDate and OperBeginDate/OperEndDate. DateType
    /// sits beside them, and all are strings.
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Delivery")]
    public class PQueryDelivery : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>配送中心</summary>
        public string DCBranchId;
        /// <summary>门店编码</summary>
        public string BranchId;
        /// <summary>商品分类</summary>
        public string ItemClsId;
        /// <summary>商品品牌</summary>
        public string ItemBrandId;
        /// <summary>商品编码</summary>
        public string ItemId;
        /// <summary>商品条码</summary>
        public string ItemBarcode;
        /// <summary>商品名称</summary>
        public string ItemName;
        /// <summary>配送单号</summary>
        public string DeliveryNoteId;
        /// <summary>配送退库单号</summary>
        public string DeliveryReturnStockId;
        /// <summary>参照单号</summary>
        public string VourcherId;
        /// <summary>配送单状态</summary>
        public string DeliveryNoteStatus;
        /// <summary>有效日期和商品失效情况</summary>
        public string ValidAndInVain;
        /// <summary>配送单操作员</summary>
        public string DeliveryNoteOper;
        /// <summary>分类级号</summary>
        public string ClsLevel;
        /// <summary>操作日期开始时间</summary>
        public string OperBeginDate;
        /// <summary>操作日期结束时间</summary>
        public string OperEndDate;
        /// <summary>操作日期类型</summary>
        public string DateType;
        /// <summary>要货申请单据号</summary>
        public string EnquiryRequestId;
        /// <summary>物流公司</summary>
        public string LogisticsId;
        /// <summary>配送司机</summary>
        public string DeliveryId;
        /// <summary>价格收货状态</summary>
        public string ReceiveStatus;
        /// <summary>门店属性</summary>
        public string PropertyId;
        /// <summary>门店地区</summary>
        public string BranchRegionId;
        /// <summary>分公司</summary>
        public string BranchClsId;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        /// <summary>
        /// ReportType follows the paging fields and has no initializer, so it starts null.
        /// </summary>
        public string ReportType;
        public PQueryDelivery()
        {

        }
    }

    /// <summary>
    /// BranchId is the sending branch and DestBranchId the receiving one, per their summaries.
    /// SheetType picks a report layout from the codes 000 to 006, so it must keep its leading
    /// zeros: 004, not 4.
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Transfer")]
    public class PQueryTransfer : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>机构编码：调出</summary>
        public string BranchId;
        /// <summary>接撤机构机构：调入</summary>
        public string DestBranchId;
        /// <summary>报表类型
        //000 调拔单汇总表(按生成出货单日期)
        //003 调拔单汇总表(按生成验货单日期)
        //001 调拔差异单汇总表(按生成出货单日期)
        //002 调拔差异单汇总表(按生成验货单日期)
        //004 调拔明细单表(按生成出货单日期)
        //005 调拔明细单表(按生成验货单日期)
        //006 调拔明细单表(按建单日期)</summary>
        public string SheetType;
        /// <summary>商品品牌</summary>
        public string ItemBrandId;
        /// <summary>商品分类</summary>
        public string ItemClsId;
        /// <summary>是否失效</summary>
        public string ValidAndInVain;
        /// <summary>商品编码</summary>
        public string ItemId;
        /// <summary>商品条码</summary>
        public string ItemBarcode;
        /// <summary>商品名称</summary>
        public string ItemName;
        /// <summary>门店属性</summary>
        public string PropertyId;
        /// <summary>门店地区</summary>
        public string BranchRegionId;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        public PQueryTransfer()
        {

        }
    }

    /// <summary>
    /// ItemClsId, ItemBrandId and ItemId are described as ranges but each is a single string, with
    /// no separator fixed in this class.
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Base")]
    public class PQueryBase : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>分类范围</summary>
        public string ItemClsId;
        /// <summary>品牌范围</summary>
        public string ItemBrandId;
        /// <summary>商品范围</summary>
        public string ItemId;
        /// <summary>商品条码</summary>
        public string ItemBarcode;
        /// <summary>商品多条码</summary>
        public string MultBarcode;
        /// <summary>商品名称</summary>
        public string ItemName;
        /// <summary>往来单位ID</summary>
        public string CustomerId;
        /// <summary>导购员ID</summary>
        public string SelectOperId;
        /// <summary>门店ID</summary>
        public string BranchId;


        /// <summary>
        /// Param1 to Param3 have no summaries, so what each carries is not fixed by this class.
        /// </summary>
        public string Param1;
        public string Param2;
        public string Param3;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        public PQueryBase()
        {

        }
    }

    /// <summary>
    /// 9.库存系统-新增盘点单-批量盘点明细-保存前参照库存，及25.促销管理-积分换购-单据保存-商品格式检查
    /// </summary>
    [ProcAttribute("Bi_Pr_Select_BulkItemStock")]
    public class GetBulkItemStock : StoredProc
    {
        /// <summary>
        /// OperDate is a string, so date text is held without parsing. ItemId and BranchId are
        /// single strings.
        /// </summary>
        public string ItemId;
        public string BranchId;
        public string OperDate;

        public GetBulkItemStock()
        {
        }
    }

    /// <summary>
    /// 10.促销管理
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Promotion")]
    public class PQueryPromotion : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>主题开始日期</summary>
        public string PrBeginDate;
        /// <summary>主题结束日期</summary>
        public string PrEndDate;
        /// <summary>门店编码</summary>
        public string BranchId;
        /// <summary>单据编码</summary>
        public string SheetId;
        /// <summary>促销单号</summary>
        public string PromotionSheetId;
        /// <summary>商品分类</summary>
        public string ItemClsId;
        /// <summary>商品品牌</summary>
        public string ItemBrandId;
        /// <summary>商品编码</summary>
        public string ItemId;
        /// <summary>商品条码</summary>
        public string ItemBarcode;
        /// <summary>商品名称</summary>
        public string ItemName;
        /// <summary>收银员</summary>
        public string CashierId;
        /// <summary>生效状态</summary>
        public string EffectFlag;
        /// <summary>字符1</summary>
        public string Param1;
        /// <summary>字符2</summary>
        public string Param2;
        /// <summary>
        /// GiftCertificateId has no summary, unlike the gift certificate fields after it. All of
        /// them are optional strings that stay null when unset.
        /// </summary>
        public string GiftCertificateId;
        /// <summary>券信息号</summary>
        public string GiftCertificateInfoId;
        /// <summary>提示券类型</summary>
        public string GiftCertificateType;
        /// <summary>状态</summary>
        public string Status;
        /// <summary>活动编号</summary>
        public string GiftCertificateActivityId;
        /// <summary>活动状态</summary>
        public string ActivityStatus;
        /// <summary>会员ID</summary>
        public string VipId;
        /// <summary>
        /// ActivityName has no summary and sits just before the paging fields.
        /// </summary>
        public string ActivityName;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        /// <summary>
        /// Apart from the three paging ints, every field in this holder is a string, including
        /// PrBeginDate and PrEndDate.
        /// </summary>
        public PQueryPromotion()
        {

        }
    }

    /// <summary>
    /// Days is the only int filter besides paging. It has no initializer and starts at 0, which
    /// cannot be told apart from an explicit zero.
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Vip")]
    public class PQueryVIP : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>单据编码</summary>
        public string SheetId;
        /// <summary>门店编码</summary>
        public string BranchId;
        /// <summary>首次消费门店编码</summary>
        public string InitialBranchId;
        /// <summary>门店地区</summary>
        public string BranchRegionId;
        /// <summary>门店分类</summary>
        public string BranchClsId;
        /// <summary>会员号</summary>
        public string VipId;
        /// <summary>会员分类</summary>
        public string VipClsId;
        /// <summary>会员原分类</summary>
        public string OldVipClsId;
        /// <summary>卡类型</summary>
        public string CardType;
        /// <summary>商品编码</summary>
        public string ItemId;
        /// <summary>商品名称</summary>
        public string ItemName;
        /// <summary>商品条码</summary>
        public string ItemBarcode;
        /// <summary>礼品编码</summary>
        public string GiftId;
        /// <summary>礼品名称</summary>
        public string GiftName;
        /// <summary>收银员</summary>
        public string CashierId;
        /// <summary>天数</summary>
        public int Days;
        /// <summary>商品品牌</summary>
        public string ItemBrandId;
        /// <summary>
        /// BirthdayType, Birthday, EndBirthday and SchemeId have no summaries. Birthday and
        /// EndBirthday are strings, so any birthday range is passed as text.
        /// </summary>
        public string BirthdayType;
        public string Birthday;
        public string EndBirthday;
        public string SchemeId;
        /// <summary>生效状态</summary>
        public string EffectFlag;
        /// <summary>赠送积分方式</summary>
        public string PresentTypeFlag;
        /// <summary>充值积分方式</summary>
        public string DepositTypeFlag;
        /// <summary>
        /// CashFlag and OperType have no summaries and hold null until set.
        /// </summary>
        public string CashFlag;
        public string OperType;
        /// <summary>按会员分类统计</summary>
        public string VipClsCardFlag;
        /// <summary>会员状态</summary>
        public string VipStatic;
        /// <summary>调整类型</summary>
        public string VipChangeFlowType;
        /// <summary>摘要</summary>
        public string Memo;
        /// <summary>充值方式</summary>
        public string PayFlag;
        /// <summary>会员积分</summary>
        public string GTIntegral;
        /// <summary>会员积分</summary>
        public string LTIntegral;
        /// <summary>查询条件
        //1 有积分无消费
        //2 14天无消费
        //3 1个月无消费
        //4 3个月无消费
        //5 6个月无消费
        //6 12个月无消费
        //7 有消费
        //8 5日内过生日
        //9 10日内过生日</summary>
        public string Conditions;
        /// <summary>调整积分</summary>
        public string Integral;
        /// <summary>商品分类</summary>
        public string ItemClsId;
        /// <summary>报表类型</summary>
        public string ReportType;
        /// <summary>SQL</summary>
        public string SQL;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        /// <summary>
        /// PlanFlag comes after the paging fields, has no summary and starts null.
        /// </summary>
        public string PlanFlag;
        public PQueryVIP()
        {

        }
    }

    /// <summary>
    /// Retail sales approval carries only the sheet number.
    /// </summary>
    [ProcAttribute("Rm_Pr_Approve_Retail_Sales")]
    public class RmRetailSales : StoredProc
    {
        public string SheetId;//单据号
        public RmRetailSales()
        {

        }
    }

    /// <summary>
    /// Unlike the SheetId-only approvals, this holder also carries ApproveOper. Leaving it unset
    /// keeps it null while SheetId is filled.
    /// </summary>
    [ProcAttribute("Dm_Pr_DeliveryReturnStock")]
    public class DmPrDeliveryReturnStock : StoredProc
    {
        public string SheetId;    //单据号
        public string ApproveOper; //操作员

        public DmPrDeliveryReturnStock()
        {
        }
    }

    /// <summary>
    /// This cost price adjustment approval carries only SheetId.
    /// </summary>
    [ProcAttribute("St_Pr_Approve_CostPriceAdjust")]
    public class ApproveCostPriceAdjust : StoredProc
    {
        public string SheetId;

        public ApproveCostPriceAdjust()
        {

        }
    }

    /// <summary>
    /// SheetId is the single value this holder carries.
    /// </summary>
    [ProcAttribute("St_Pr_Approve_BriefStockingBatch")]
    public class ApproveBriefStockingBatch : StoredProc
    {
        public string SheetId;

        public ApproveBriefStockingBatch()
        {

        }
    }

    /// <summary>
    /// This is the same SheetId-only pattern as the stocktaking approvals around it.
    /// </summary>
    [ProcAttribute("St_Pr_Approve_BulkItemStocktaking")]
    public class ApproveBulkItemStocktaking : StoredProc
    {
        public string SheetId;

        public ApproveBulkItemStocktaking()
        {

        }
    }

    /// <summary>
    /// A clear-out stocktaking approval also carries only SheetId.
    /// </summary>
    [ProcAttribute("St_Pr_Approve_ClearOutStocktaking")]
    public class ApproveClearOutStocktaking : StoredProc
    {
        public string SheetId;

        public ApproveClearOutStocktaking()
        {

        }
    }

    /// <summary>
    /// Adds ReturnMsg beside SheetId. Nothing in this class assigns ReturnMsg, so it starts null.
    /// </summary>
    [ProcAttribute("St_Pr_Approve_BeginStockingBatch")]
    public class ApproveBeginStockingBatch : StoredProc
    {
        public string SheetId;
        public string ReturnMsg;
        public ApproveBeginStockingBatch()
        {

        }
    }

    /// <summary>
    /// Like ApproveBriefStockingBatch, this holder carries only SheetId.
    /// </summary>
    [ProcAttribute("St_Pr_Approve_BatchStockingBatch")]
    public class ApproveBatchStockingBatch : StoredProc
    {
        public string SheetId;

        public ApproveBatchStockingBatch()
        {

        }
    }

    /// <summary>
    /// This customer settlement approval holds just SheetId.
    /// </summary>
    [ProcAttribute("Ac_Pr_Approve_CustSettle")]
    public class ApproveCustSettle : StoredProc
    {
        public string SheetId;

        public ApproveCustSettle()
        {
        }
    }

    /// <summary>
    /// VIP settlement approval has the same single-field shape as ApproveCustSettle.
    /// </summary>
    [ProcAttribute("Ac_Pr_Approve_VipSettle")]
    public class ApproveVipSettle : StoredProc
    {
        public string SheetId;

        public ApproveVipSettle()
        {
        }
    }

    /// <summary>
    /// 12.后台POS配置与管理
    /// </summary>
    [ProcAttribute("Bi_Pr_Update_BacthItem")]
    public class BacthUpdatItem : StoredProc
    {
        /// <summary>单据编码</summary>
        public string UpdateIds;
        /// <summary>商品分类</summary>
        public string ItemClsId;
        /// <summary>商品品牌</summary>
        public string ItemBrandId;
        /// <summary>允许积分</summary>
        public string IntegralFlag;
        /// <summary>进项税率</summary>
        public string PurchaseTaxRate;
        /// <summary>商品状态</summary>
        public string ItemStatus;
        /// <summary>销项税率</summary>
        public string SalesTaxRate;
        /// <summary>允许赠送</summary>
        public string POSPresentFlag;
        /// <summary>导购提成比例</summary>
        public string AssistantCommissionRate;
        /// <summary>单位</summary>
        public string UnitId;
        /// <summary>允许打折</summary>
        public string POSDiscountFlag;
        /// <summary>保质期</summary>
        public string ShelfLife;
        /// <summary>计价方式</summary>
        public string ValuationFlag;
        /// <summary>允许议价</summary>
        public string POSBargainingFlag;
        /// <summary>取货方式</summary>
        public string PickUpType;
        /// <summary>供应商</summary>
        public string SupplierId;
        /// <summary>允许换赠</summary>
        public string POSSwapFlag;
        /// <summary>是否参加会员活动</summary>
        public string RetailSetPriceFlag;
        /// <summary>是否参加商品过期时段出售</summary>
        public string DisplayObsoleteFlag;
        ///<summary>最小采购数量</summary>
        public double PurchaseUnitFactor;
        ///<summary>最小销售数量</summary>
        public double SalesUnitFactor;
        ///<summary>最小配送数量</summary>
        public double DeliveryUnitFactor;
        /// <summary>提前配送天数</summary>
        public String DisPreDays;
        /// <summary>最低零售价</summary>
        public string MinRetailPrice;
        ///<summary>更新状态</summary>
        public int Result;
        /// <summary>
        /// Rates, flags and MinRetailPrice are strings, while the three unit factors are doubles
        /// and Result is an int. Result starts at 0, so reading it when nothing has written it
        /// gives 0.
        /// </summary>
        public BacthUpdatItem()
        {
        }
    }

    /// <summary>
    /// DiscountAmt and DiscountRate are doubles starting at 0.0. DiscountAmtFlag is a string where
    /// 1 means discounting to the list price, per its summary. Result starts at 0 like the one in
    /// BacthUpdatItem.
    /// </summary>
    [ProcAttribute("Bi_Pr_Update_BacthOperator")]
    public class BacthOperator : StoredProc
    {
        /// <summary>单据编码</summary>
        public string UpdateIds;
        /// <summary>收银授权单</summary>
        public string CashierGrantIds;
        /// <summary>只能打标价折扣(1表示打到商品标价)</summary>
        public string DiscountAmtFlag;
        /// <summary>限额折扣限额金额</summary>
        public double DiscountAmt;
        /// <summary>限率折扣限率比例</summary>
        public double DiscountRate;
        ///<summary>更新状态</summary>
        public int Result;
        public BacthOperator()
        {
        }
    }

    /// <summary>
    /// 6.系统管理
    /// </summary>
    [ProcAttribute("Ac_Pr_Get_DataSetBySqls")]
    public class GetDataSetBySqls : StoredProc
    {
        /// <summary>
        /// SqlName is the only field, a string null until set.
        /// </summary>
        public string SqlName;
        public GetDataSetBySqls()
        {
        }
    }

    [ProcAttribute("Ac_Pr_Get_VoucherSheetNo")]
    public class GetVoucherSheetNo : StoredProc
    {
        public string SheetType;
        /// <summary>
        /// voucherFromDate starts lowercase, unlike its neighbours. C# names are case-sensitive, so
        /// code referring to it must match that casing.
        /// </summary>
        public string voucherFromDate;
        public string VoucherDate;//凭证日期
        public string FinanceTime;
        public string StoreList;
        public GetVoucherSheetNo()
        {
        }
    }

    /// <summary>
    /// SheetNoList is a single string, and this class fixes no separator for the sheet numbers it
    /// holds.
    /// </summary>
    [ProcAttribute("Ac_Pr_Get_VoucherSheetInfo")]
    public class GetVoucherSheetInfo : StoredProc
    {
        public string SheetType;
        public string SheetNoList;
        public GetVoucherSheetInfo()
        {
        }
    }

    [ProcAttribute("Ac_Pr_Get_VoucherData")]
    public class GetVoucherData : StoredProc
    {
        public string SheetType;
        public string SheetNoList;
        public string StoreList;
        /// <summary>
        /// OneDateFlag is a string flag, not a bool; SheetNoList and StoreList are single strings.
        /// </summary>
        public string OneDateFlag;
        public GetVoucherData()
        {
        }
    }

    [ProcAttribute("Ac_Pr_Get_TransferVoucherData")]
    public class GetTransferVoucherData : StoredProc
    {
        public string SheetType;
        public string SheetNoList;
        public string StoreList;
        public string VoucherDate;//凭证日期
        public string FinanceTime;
        /// <summary>
        /// IsManySheet2OneCode is a string flag beside CreateUserId; like the date fields, neither
        /// is parsed here.
        /// </summary>
        public string IsManySheet2OneCode;
        public string CreateUserId;
        public GetTransferVoucherData()
        {
        }
    }

    /// <summary>
    /// This supplier settlement approval carries only SheetId.
    /// </summary>
    [ProcAttribute("Ac_Pr_Approve_SupSettle")]
    public class ApproveSupSettle : StoredProc
    {
        public string SheetId;

        public ApproveSupSettle()
        {
        }
    }

    /// <summary>
    /// The allied and consign supplier settlement approvals both add OperId and OperBranchId to
    /// SheetId, so a caller fills three strings for each.
    /// </summary>
    [ProcAttribute("Ac_Pr_Approve_AlliedSupSettle")]
    public class ApproveAlliedSupSettle : StoredProc
    {
        public string SheetId;
        public string OperId;
        public string OperBranchId;
        public ApproveAlliedSupSettle()
        {
        }
    }

    /// <summary>
    /// Same three fields as ApproveAlliedSupSettle.
    /// </summary>
    [ProcAttribute("Ac_Pr_Approve_ConsignSupSettle")]
    public class ApproveConsignSupSettle : StoredProc
    {
        public string SheetId;
        public string OperId;
        public string OperBranchId;
        public ApproveConsignSupSettle()
        {
        }
    }

    /// <summary>
    /// GetAlliedSupplierAccount and GetConsignSupplierAccount declare the same five strings in the
    /// same order. SettleDate is text, not a DateTime.
    /// </summary>
    [ProcAttribute("Ac_Pr_Get_AlliedSupplierAccount")]
    public class GetAlliedSupplierAccount : StoredProc
    {
        public string SupplierId;
        public string SettleDate;
        public string OperId;
        public string BranchFlag;
        public string BranchId;
        public GetAlliedSupplierAccount()
        {
        }
    }

    /// <summary>
    /// Same field set as GetAlliedSupplierAccount; only the attribute string differs.
    /// </summary>
    [ProcAttribute("Ac_Pr_Get_ConsignSupplierAccount")]
    public class GetConsignSupplierAccount : StoredProc
    {
        public string SupplierId;
        public string SettleDate;
        public string OperId;
        public string BranchFlag;
        public string BranchId;
        public GetConsignSupplierAccount()
        {
        }
    }

    /// <summary>
    /// This pool account approval carries only SheetId.
    /// </summary>
    [ProcAttribute("Ac_Pr_Approve_PoolAccount")]
    public class ApprovePoolAccount : StoredProc
    {
        public string SheetId;

        public ApprovePoolAccount()
        {
        }
    }

    /// <summary>
    /// This allied shop settlement approval also holds only SheetId.
    /// </summary>
    [ProcAttribute("Ac_Pr_Approve_AlliedShopSettle")]
    public class ApproveAlliedShopSettle : StoredProc
    {
        public string SheetId;

        public ApproveAlliedShopSettle()
        {
        }
    }

    /// <summary>
    /// SheetId is the single field, matching the other allied shop approvals.
    /// </summary>
    [ProcAttribute("Ac_Pr_Approve_AlliedShopAdvReceipt")]
    public class ApproveAlliedShopAdvReceipt : StoredProc
    {
        public string SheetId;

        public ApproveAlliedShopAdvReceipt()
        {
        }
    }

    /// <summary>
    /// This is the third allied shop approval with the SheetId-only shape.
    /// </summary>
    [ProcAttribute("Ac_Pr_Approve_AlliedShopExpenseOrder")]
    public class ApproveAlliedShopExpenseOrder : StoredProc
    {
        public string SheetId;

        public ApproveAlliedShopExpenseOrder()
        {
        }
    }

    /// <summary>
    /// AccountMonth is a string, so the month format is whatever the caller supplies.
    /// </summary>
    [ProcAttribute("St_Pr_Jxc_MonthSum")]
    public class JxcMonthSum : StoredProc
    {
        /// <summary>会计月</summary>
        public string AccountMonth;

        public JxcMonthSum()
        {
        }
    }

    /// <summary>
    /// PaymentAccountNo, HandlerId and DepositItemId have no summaries and sit between the filters
    /// and the paging fields.
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_Cash ")]
    public class QueryCash : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>单据编码</summary>
        public string SheetId;
        /// <summary>门店编码</summary>
        public string BranchId;
        public string PaymentAccountNo;
        public string HandlerId;
        public string DepositItemId;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        public QueryCash()
        {

        }
    }

    /// <summary>
    /// 汇总温馨提示信息
    /// </summary>
    [ProcAttribute("Bi_Pr_Get_Sheet")]
    public class GetSheets : StoredProc
    {
        /// <summary>
        /// OperId is the only field.
        /// </summary>
        public string OperId;
        public GetSheets()
        {
        }
    }

    /// <summary>
    /// 我的工作-工作区列表
    /// </summary>
    [ProcAttribute("Sys_Pr_Get_MyWorkSpace_SheetInfo")]
    public class GetMyWorkSpaceSheetInfo:StoredProc
    {
        /// <summary>操作员号</summary>
        public string OperId;
        /// <summary>是否只显示我订阅的工作区</summary>
        public string IsMyWorkSpace;
        /// <summary>
        /// IsMyWorkSpace is a string flag, not a bool.
        /// </summary>
        public GetMyWorkSpaceSheetInfo()
        { }
    }

    /// <summary>
    /// This class is the only one here whose name is exactly its procedure string.
    /// </summary>
    [ProcAttribute("Sys_Pr_Get_MyWorkSpace_Todo")]
    public class Sys_Pr_Get_MyWorkSpace_Todo : StoredProc
    {
        /// <summary>操作员号</summary>
        public string OperId;
        public Sys_Pr_Get_MyWorkSpace_Todo()
        { }
    }

    /// <summary>
    /// 我的工作-报表订阅列表
    /// </summary>
    [ProcAttribute("Sys_Pr_Get_MyWorkSpace_ReportInfo")]
    public class GetMyWorkSpaceReportInfo : StoredProc
    {
        /// <summary>操作员号</summary>
        public string OperId;
        /// <summary>是否只显示我订阅的工作区</summary>
        public string IsMyWorkSpace;
        /// <summary>
        /// This holder has the same two fields as GetMyWorkSpaceSheetInfo, so one set of values can
        /// fill either.
        /// </summary>
        public GetMyWorkSpaceReportInfo()
        { }
    }

    /// <summary>
    /// 中转POS-上传批发单据
    /// </summary>
    [ProcAttribute("Bi_Pr_Check_Sheet")]
    public class CheckSheet : StoredProc
    {
        /// <summary>门店号</summary>
        public string BranchId;

        /// <summary>
        /// Status starts at 0 and Msg at null, and nothing in this class sets them.
        /// </summary>
        public int Status;
        public string Msg;
        public CheckSheet()
        {
        }
    }

    /// <summary>
    /// BranchId is the only field.
    /// </summary>
    [ProcAttribute("Bi_Pr_Update_BranchProperty")]
    public class BranchProperty : StoredProc
    {
         /// <summary>门店号</summary>
        public string BranchId;
        public BranchProperty()
        {
        }
    }

    /// <summary>
    /// 自动短信发送
    /// </summary>
    [ProcAttribute("Sms_Pr_AutoSendMessage")]
    public class AutoSendMessage : StoredProc
    {
        /// <summary>零售单号</summary>
        public string SheetId;
        /// <summary>单据类型</summary>
        public string ClsType;
        /// <summary>
        /// Both SheetId and ClsType are strings that stay null unless set.
        /// </summary>
        public AutoSendMessage()
        {
        }
    }

    /// <summary>
    /// 创建职务
    /// </summary>
    [ProcAttribute("Sms_Pr_CreateOrDeleteJob")]
    public class CreateOrDeleteJob : StoredProc
    {
        /// <summary>作业名称</summary>
        public string JobName;
        /// <summary>新建标记</summary>
        public string CreateFlag;
        /// <summary>执行时间</summary>
        public string sendTime;
        /// <summary>要执行的存储过程名称</summary>
        public string ProName;
        /// <summary>
        /// CreateFlag is a string flag, not a bool. sendTime starts lowercase, so references must
        /// match that casing.
        /// </summary>
        public CreateOrDeleteJob()
        {
        }
    }

    /// <summary>
    /// Both UserId and UserMobile are strings here, and this class checks neither.
    /// </summary>
    [ProcAttribute("Sms_Pr_SendMessage_Group")]
    public class SendMessageGroup : StoredProc
    {
        /// <summary>用户类型</summary>
        public string UserType;
        /// <summary>用户代码</summary>
        public string UserId;
        /// <summary>发送消息内容</summary>
        public string Describe;
        /// <summary>操作员Id</summary>
        public string OperId;
        /// <summary>手机号码</summary>
        public string UserMobile;
        public SendMessageGroup()
        {
        }
    }

    /// <summary>
    /// Swaps the user and mobile fields of SendMessageGroup for VipGroupId and SmsTemplateId, and
    /// keeps Describe and OperId.
    /// </summary>
    [ProcAttribute("Sms_Pr_SendMessage_VipGroup")]
    public class SendMessageVipGroup : StoredProc
    {
        /// <summary>会员结构规则号</summary>
        public string VipGroupId;
        /// <summary>模版代码</summary>
        public string SmsTemplateId;
        /// <summary>发送消息内容</summary>
        public string Describe;
        /// <summary>操作员Id</summary>
        public string OperId;
        public SendMessageVipGroup()
        {
        }
    }
    /// <summary>
    /// MsgUserNo sits among the standard report fields and, like them, is a string filter.
    /// </summary>
    [ProcAttribute("Rpt_Pr_Query_SmsSend ")]
    public class QuerySmsSend : StoredProc
    {

        /// <summary>报表编码</summary>
        public string RptId;
        /// <summary>操作员</summary>
        public string OperId;
        /// <summary>带条件需要查找的员工或会员</summary>
        public string MsgUserNo;
        /// <summary>操作员机构</summary>
        public string OperBranchId;
        /// <summary>操作员是否超级授权</summary>
        public string OperSuperGrantFlag;
        /// <summary>开始日期</summary>
        public string BeginDate;
        /// <summary>结束日期</summary>
        public string EndDate;
        /// <summary>发送人手机</summary>
        public string Mobile;
        /// <summary>门店编码</summary>
        public string BranchId;
        /// <summary>门店地区</summary>
        public string BranchRegionId;
        /// <summary>门店分类</summary>
        public string BranchClsId;
        /// <summary>发送状态</summary>
        public string SendStatus;
        /// <summary>页码</summary>
        public int CurrentPage = 0;
        /// <summary>页大小</summary>
        public int PageSize = 0;
        /// <summary>总条数</summary>
        public int TotalSize = 0;
        public QuerySmsSend()
        {

        }
    }
    /// <summary>
    /// 门店中转pos-配送已过售
    /// </summary>
    [ProcAttribute("Dm_Pr_Update_SalesTransitOutQty")]
    public class SalesTransitOutQty : StoredProc
    {
        /// <summary>
        /// type starts lowercase, unlike the other fields, so references must use that exact
        /// casing.
        /// </summary>
        public string type;
        public string SheetId;
        public string BranchId;
        public SalesTransitOutQty()
        {
        }
    }

    /// <summary>
    /// SheetAmt is a double starting at 0. RTSheetId has no summary and sits beside SheetId.
    /// </summary>
    [ProcAttribute("Dm_Pr_Balance_DeliveryNodeDone")]
    public class BalanceDeliveryNodeDone : StoredProc
    {
        public string SheetId;
        public string RTSheetId;
        /// <summary>
        /// 金额
        /// </summary>
        public double SheetAmt;
        /// <summary>
        /// 操作员ID
        /// </summary>
        public string OperId;
        /// <summary>
        /// 操作员机构号
        /// </summary>
        public string OperBranchId;
        /// <summary>
        /// 门店审批人ID
        /// </summary>
        public string ApproveOper;
        public BalanceDeliveryNodeDone()
        {

        }
    }

    /// <summary>
    /// 门店中转POS-审核银联扣款
    /// </summary>
    [ProcAttribute("Rm_Pr_Approve_Indent_sale")]
    public class ApproveIndentsale:StoredProc
    {
        /// <summary>
        /// VoucherIdByRetail and ExtractBranchId have no summaries; all three fields are strings
        /// that stay null until set.
        /// </summary>
        public string SheetId;
        public string VoucherIdByRetail;
        public string ExtractBranchId;
        public ApproveIndentsale()
        {
        }
    }




}
