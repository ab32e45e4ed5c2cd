using LanteTec.Dal;

namespace PelmeRa.Bll
{
    /// <summary>
    /// Custom stock report; StockQty is an int lower bound, and the Y/N flags are strings.
    /// </summary>
    [LanteTec.Dal.ProcAttribute("CustomRpt_Rpt_Pr_Query_Stock ")]
    public class CustomQueryStock : StoredProc
    {
        public string RptId;//报表名称（必填）
        public string OperId;//操作人Id
        public string OperBranchId;//操作机构
        public string OperSuperGrantFlag;//超级管理员权限标志(Y有权限，N无)
        public string BeginDate;//操作时间（起）
        public string EndDate;//操作时间（止）
        public string BranchId;//机构
        public string BranchRegionId;//区域级别
        public string BranchClsId;//机构级别
        public string ItemClsId;//商品类别
        public string ItemBrandId;//商品品牌
        public string ItemId;//商品编码
        public string ItemBarcode;//商品条码
        public string ItemName;//商品名称
        public string SheetId;//单据号
        public string BatchId;//批次号
        public string IOFlag;//出入库标志(O -出总库I-入总库A - 调整Y-有效批次N-调整前批次)
        public string SheetType;//单据类型
        public string AdjustReason;//调整原因
        public string ItemStatus;//状态
        public string SupplierId;//指定供应商批次
        public string MakeSheetOperId;//制单人员
        public string SaleStatus;//销售状态
        public string UnsaleNum;//滞销天数
        public string Condition;//调整条件--54--
        public int StockQty;//库存数下限
        public string IOReason;//发货原因
        public string ValidDate;//到期日期
        public string DisPreDayFlag;//显示调整前日期的数据标志(Y包含，N不包含)
        public string AroundBranchFlag;//同区域其它店标志(Y,N)
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;   
    }
}
