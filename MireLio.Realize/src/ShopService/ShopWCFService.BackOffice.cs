/*
 * Exposes the shop back-office operations of the WCF service. Most public methods pass their
 * arguments to BaseInfoServ, or in a few cases to ShopSheetServ, and return that result unchanged,
 * so the rules for each query or sheet live in those services and not here. Error handling differs
 * between methods: some let exceptions pass straight through, some catch and rethrow them, and
 * some first log them with LogHelper.SetErrorLogAsync. A few methods do their own work: they read
 * application settings, resolve the host's address, write an uploaded file chunk under the site's
 * Log folder, decrypt SQL text before running it, and turn returned DataSets into a single table
 * or an entity list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using System.Text;
using LogConfig;
using ElleRio;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using ElleRio.Stock;
using MireLio.BLL.Shop;
using MireLio.Common;
using MireLio.Contract.IShopService;
using MireLio.Realize.ErrorHandler;
using System.ServiceModel.Activation;
using System.Configuration;
using System.Xml.Linq;
using System.Net.Sockets;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Web.Hosting;
using Quanerel.Core;
using System.Web;

namespace MireLio.Realize.ShopService
{
    /// <summary>
    /// 商店WCF服务类
    /// </summary>
    public partial class ShopWCFService : MireLio.Contract.IShopService.IShopWCFService
    {

        #region 商店后台调用接口

        #region 基础表

        /// <summary>
        /// 动态执行SQL语句(Select语句)
        /// </summary>
        /// <param name="searchParam">查询参数字典，包含SQL</param>
        /// <returns>查询结果表</returns>
        public DataTable GetTableBySql(Dictionary<string, string> searchParam)
        {
            // The try only rethrows, so nothing is logged or changed here and any error from the
            // service reaches the WCF caller.
            try
            {
                // The whole dictionary, SQL included, goes to BaseInfoServ.GetTableBySql
                // unchanged; no checking or filtering of the statement happens in this method.
                return BaseInfoServ.GetTableBySql(searchParam);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取单据信息列表
        /// </summary>
        /// <param name="selectParam">查询参数</param>
        /// <returns>结果表</returns>
        public DataTable GetVoucherTable(Dictionary<string, string> selectParam)
        {
            try
            {
                // The selection dictionary is passed on as is, so the keys it must contain are
                // decided by BaseInfoServ.GetVoucherTable.
                return BaseInfoServ.GetVoucherTable(selectParam);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取单据列表
        /// </summary>
        /// <param name="SQL">SQL语句</param>
        /// <returns>结果表</returns>
        public DataTable GetVoucherCTTable(string SQL)
        {
            try
            {
                // The SQL text goes to the service unchanged; this method adds no parameters and
                // does no escaping of its own.
                return BaseInfoServ.GetVoucherCTTable(SQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 获取供应商业务员
        /// </summary>
        /// <param name="supplierId">供应商编号</param>
        /// <returns>供应商业务员编号</returns>
        public string  GetSupplierSalesman(string supplierId)
        {
            try
            {
                // Returns whatever string the service gives for the supplier id, with no default
                // put in place of a null or empty result.
                return BaseInfoServ.GetSupplierSalesman(supplierId);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        #endregion

        #region 门店后台采购订货模块




        /// <summary>
        /// 获取采购订货单状态
        /// </summary>
        /// <param name="Id">单据编号</param>
        /// <returns>单据状态</returns>
        public string GetPurchaseOrderStatus(string Id)
        {
            try
            {
                // The status string is returned as the service gives it; this method does not map
                // or check its value.
                return BaseInfoServ.GetPurchaseOrderStatus(Id);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 加工模块


        /// <summary>
        /// 获取物料单（BOM）源单
        /// </summary>
        /// <param name="Id">物料单编号</param>
        /// <param name="BranchId">门店</param>
        /// <returns>结果表</returns>
        public DataTable GetBOM(string Id, string BranchId)
        {
            try
            {
                // Both the BOM id and the branch id are passed through, so a lookup for one branch
                // can give a different table than for another.
                return BaseInfoServ.GetBOM(Id, BranchId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region 门店流程管理模块
        /// <summary>
        /// 获取门店流程管理的原因
        /// </summary>
        /// <param name="ReasonStr">类型分类符连接的字符串(0流程管理 1销售退单 2供应商退货 3仓库退货)</param>
        /// <returns>流程管理的原因</returns>
        public DataTable GetReturnReason(string ReasonStr)
        {
            try
            {
                // ReasonStr is a joined string of type codes and is passed on whole; any splitting
                // happens in the service.
                return BaseInfoServ.GetReturnReason(ReasonStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取物料单（BOM）明细
        /// </summary>
        /// <param name="Id">物料单编号</param>
        /// <returns>结果表</returns>
        public DataTable GetBOMEntry(string Id)
        {
            try
            {
                // Unlike GetBOM this takes no branch, so the detail rows come back for the id
                // alone.
                return BaseInfoServ.GetBOMEntry(Id);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 保存并审批加工单
        /// </summary>
        /// <param name="Pro">加工单</param>
        /// <returns>返回新生成的单据编号</returns>
        public string SaveAndApproveProcessing(ElleRio.Sheet.ProcessingEntity Pro)
        {
            try
            {
                // Saving and approving are done by the single service call, and the new sheet id
                // it returns is passed back unchanged.
                return BaseInfoServ.SaveAndApproveProcessing(Pro);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }




        #endregion

        #region AloneFilesManage.aspx

        /// <summary>
        /// 判断单号是否存在，存在返回true，不存在返回false
        /// </summary>
        /// <param name="table">表名</param>
        /// <param name="voucherId">单号</param>
        /// <param name="SheetId">单据编号</param>
        /// <returns></returns>
        public bool ExistsVoucherId(string table, string voucherId, string SheetId)
        {
            // There is no try block here, so any exception from the service goes to the caller
            // directly, as in the wrapped methods.
            return BaseInfoServ.ExistsVoucherId(table, voucherId, SheetId);
        }

        #endregion

        #region 门店后台订货配送模块




        /// <summary>
        /// 保存并审批门店配送收货单
        /// </summary>
        /// <param name="deliveryReceiving">门店配送收货单</param>
        /// <param name="sheetDetailList">明细</param>
        public bool SaveAndApproveDeliveryReceiving(DeliveryReceiving deliveryReceiving, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                // The header and the detail list go to the service together, so the receiving
                // sheet is saved and approved in one call.
                return BaseInfoServ.SaveAndApproveDeliveryReceiving(deliveryReceiving, sheetDetailList);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        /// <summary>
        /// 保存并审批供应商配送单（配送中心录入）
        /// </summary>
        /// <param name="receivingNote">供应商配送单</param>
        /// <param name="sheetDetailList">供应商配送单明细</param>
        /// <param name="PurchasePriceFlag">是否含税</param>
        /// <returns>成功或失败</returns>
        public bool SaveAndApproveSupplierDeliveryReceiving(ReceivingNote receivingNote, List<ElleRio.Sheet.SheetDetail> sheetDetailList, string PurchasePriceFlag, out string itemIds)
        {
            try
            {
                // itemIds is an out value that the service must fill; it reaches the caller only
                // when the call returns without throwing.
                return BaseInfoServ.SaveAndApproveSupplierDeliveryReceiving(receivingNote, sheetDetailList, PurchasePriceFlag, out itemIds);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 保存并审批供应商配送退货单（配送中心录入）
        /// </summary>
        /// <param name="returning">供应商配送退货单</param>
        /// <param name="sheetDetailList">供应商配送退货单明细</param>
        /// <returns>成功或失败</returns>
        public bool SaveAndApproveSupplierDeliveryReturning(Returning returning, List<ElleRio.Sheet.SheetDetail> sheetDetailList, out string itemIds)
        {
            try
            {
                // Same pattern as the supplier delivery receiving above, but without the
                // PurchasePriceFlag argument.
                return BaseInfoServ.SaveAndApproveSupplierDeliveryReturning(returning, sheetDetailList, out itemIds);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion

        #region 门店后台销售模块

        /// <summary>
        /// 保存并审批门店配送退货单
        /// </summary>
        /// <param name="deliveryReturning">门店配送退货单</param>
        /// <param name="sheetDetailList">门店配送退货单明细</param>
        public bool SaveAndApproveDeliveryReturning(DeliveryReturning deliveryReturning, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                // Header and details are passed together; the bool result comes from the service
                // as is.
                return BaseInfoServ.SaveAndApproveDeliveryReturning(deliveryReturning, sheetDetailList);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion

        #region 物流配送单调拨管理

        /// <summary>
        ///保存并审批门店间调拨申请单
        /// </summary>
        /// <param name="transferRequest">调拨申请头</param>
        /// <param name="sheetDetailList">调拨申请明细</param>
        /// <returns>成功或失败</returns>
        public bool SaveAndApproveTransferRequest(TransferRequest transferRequest, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                // One call saves and approves the transfer request, unlike SaveTransferRequest and
                // ApproveTransferRequest below.
                return BaseInfoServ.SaveAndApproveTransferRequest(transferRequest, sheetDetailList);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 保存并审批门店配送退货申请单
        /// </summary>
        /// <param name="deliveryReturnRequest">门店配送退货申请单头</param>
        /// <param name="sheetDetailList">门店配送退货申请单明细</param>
        /// <returns>成功或失败</returns>
        public bool SaveAndApproveDeliveryReturnRequest(DeliveryReturnRequest deliveryReturnRequest, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                // The return-request header and its details go to the service unchanged.
                return BaseInfoServ.SaveAndApproveDeliveryReturnRequest(deliveryReturnRequest, sheetDetailList);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion

        #region 门店后台零售业务

        /// <summary>
        /// 保存并审批零售单
        /// </summary>
        /// <param name="salesTicket">零售单</param>
        /// <param name="sheetDetailList">零售单明细</param>
        /// <returns>成功或失败</returns>
        public bool SaveAndApproveSalesTicket(ref SalesTicket salesTicket, List<SheetDetail> sheetDetailList)
        {
            try
            {
                // salesTicket is passed by ref, so if the service replaces or changes the ticket
                // object the caller sees the new one after the call.
                return BaseInfoServ.SaveAndApproveSalesTicket(ref salesTicket, sheetDetailList);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 保存并审批充值单和消费单
        /// </summary>
        /// <param name="salesTicket">充值单和消费单</param>
        /// <returns>成功或失败</returns>
        public bool InsertCustSettle(SalesTicket salesTicket,List<ElleRio.Sheet.RetailPayEntity> listPay=null,ZFBRetailEntryEntity evtatixInfo=null) 
        {
            try
            {
                // listPay and evtatixInfo default to null when the caller leaves them out, and
                // those nulls are passed on to the service as they are.
                return BaseInfoServ.InsertCustSettle(salesTicket, listPay,evtatixInfo);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取商品零售价格
        /// </summary>
        /// <param name="sheetType">单据类型（零售、退货）</param>
        /// <param name="customerId">客户编号</param>
        /// <param name="branchId">门店编号</param>
        /// <param name="itemId">商品编号</param>
        /// <param name="barCode">条码</param>
        /// <returns>零售价格</returns>
        public double GetItemSalesPrice(string sheetType, string customerId, string branchId, string itemId, string barCode)
        {
            try
            {
                // The price is looked up from sheet type, customer, branch, item and barcode
                // together; the double is returned without rounding.
                return BaseInfoServ.GetItemSalesPrice(sheetType, customerId, branchId, itemId, barCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 采购价格相关代码
        /// <summary>
        /// 获取商品采购价格
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <param name="supplierId">供应商编号</param>
        /// <param name="branchId">门店编号</param>
        /// <param name="itemId">商品编号</param>
        /// <param name="barCode">条码</param>
        /// <returns>采购价格</returns>
        public double GetItemPurchasePrice(string sheetType, string supplierId, string branchId, string itemId, string barCode)
        {
            try
            {
                // Mirrors GetItemSalesPrice but with a supplier id in place of the customer id.
                return BaseInfoServ.GetItemPurchasePrice(sheetType, supplierId, branchId, itemId, barCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #endregion

        #region 门店后台流程管理模块

        #region 门店调拨申请单




        /// <summary>
        /// 保存门店间调拨申请单
        /// </summary>
        /// <param name="isAdd">是否新增</param>
        /// <param name="transferRequest">调拨申请单</param>
        /// <param name="sheetDetailList">调拨申请单明细</param>
        /// <returns>成功或失败</returns>
        public bool SaveTransferRequest(bool isAdd, TransferRequest transferRequest, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 审批门店间调拨申请单
        /// </summary>
        /// <param name="transferRequest">调拨申请单</param>
        /// <param name="sheetDetailList">调拨申请单明细</param>
        /// <returns>成功或失败</returns>
        public bool ApproveTransferRequest(TransferRequest transferRequest, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region 门店调拨出库单



        /// <summary>
        /// 保存并审批门店间调拨出货单/保存并审批委托调拨出货单
        /// </summary>
        /// <param name="transferOut">门店间调拨出货单/委托调拨出货单头</param>
        /// <param name="sheetDetailList">门店间调拨出货单/委托调拨出货单明细</param>
        /// <returns>成功或失败</returns>
        public bool SaveAndApproveTransferOut(TransferOut transferOut, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                // The same method handles both branch-to-branch and entrusted transfer-out sheets;
                // the service tells them apart from the header.
                return BaseInfoServ.SaveAndApproveTransferOut(transferOut, sheetDetailList);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 保存门店间调拨出货单
        /// </summary>
        /// <param name="isAdd">是否新增</param>
        /// <param name="transferOut">调拨出货单</param>
        /// <param name="sheetDetailList">调拨出货单明细</param>
        /// <returns>成功或失败</returns>
        public bool SaveTransferOut(bool isAdd, TransferOut transferOut, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 审批门店间调拨出货单
        /// </summary>
        /// <param name="transferOut">调拨出货单</param>
        /// <param name="sheetDetailList">调拨出货单明细</param>
        /// <returns>成功或失败</returns>
        public bool ApproveTransferOut(TransferOut transferOut, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        #endregion

        #region 门店调拨收货单

        /// <summary>
        /// 保存并审批门店间调拨收货单
        /// </summary>
        /// <param name="transferIn">门店间调拨收货单头</param>
        /// <param name="sheetDetailList">门店间调拨收货单明细</param>
        /// <returns>成功或失败</returns>
        public bool SaveAndApproveTransferIn(TransferIn transferIn, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                // Header and details go to the service together; the call both saves and approves.
                return BaseInfoServ.SaveAndApproveTransferIn(transferIn, sheetDetailList);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }



        #endregion




        #endregion

        #region 门店后台调整单模块

        #region 门店盘点


        /// <summary>
        /// 保存并审批库存调整单
        /// </summary>
        /// <param name="stockAdjust">库存调整单</param>
        /// <param name="sheetDetailList">库存调整单明细</param>
        /// <returns>成功或失败</returns>
        public bool SaveAndApproveStockAdjust(StockAdjust stockAdjust, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                // A single call saves and approves the stock adjustment; SaveStockAdjust and
                // ApproveStockAdjust below are separate entry points.
                return BaseInfoServ.SaveAndApproveStockAdjust(stockAdjust, sheetDetailList);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }




        /// <summary>
        /// 保存库存调整单
        /// </summary>
        /// <param name="isAdd">是否新增</param>
        /// <param name="stockAdjust">库存调整单</param>
        /// <param name="sheetDetailList">库存调整单明细</param>
        /// <returns>成功或失败</returns>
        public bool SaveStockAdjust(bool isAdd, StockAdjust stockAdjust, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 审批库存调整单
        /// </summary>
        /// <param name="stockAdjust">库存调整单</param>
        /// <param name="sheetDetailList">库存调整单明细</param>
        /// <returns>成功或失败</returns>
        public bool ApproveStockAdjust(StockAdjust stockAdjust, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion

        #region 门店调价单
        /// <summary>
        /// 保存调价归档单
        /// </summary>
        /// <param name="priceAdjust">调价归档单单头</param>
        /// <param name="itemBranchEntityList">调价归档单明细</param>
        /// <returns>归档成功与否</returns>
        public bool SaveAndApprovePriceAdjust(PriceAdjust priceAdjust, List<ElleRio.BaseInfo.ItemBranchEntity> itemBranchEntityList)
        {
            try
            {
                // The detail here is a list of ItemBranchEntity, not SheetDetail, as price
                // adjustments carry item-per-branch rows.
                return BaseInfoServ.SaveAndApprovePriceAdjust(priceAdjust, itemBranchEntityList);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion

        #endregion

        #region 关闭销售系统
        
        /// <summary>
        /// 删除POS机上关闭后的单据信息
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public bool DeletePosSheetInfo(string sheetType, string SheetId)
        {
            // Exceptions from the service are not caught here and go to the caller as they are.
            return BaseInfoServ.DeletePosSheetInfo(sheetType, SheetId);
            
        }

        #endregion
        #region 打印会员充值单


        /// <summary>
        /// 会员充值单否是第一次充值
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public bool isFirstDeposit(string vipId)
        {
            bool isF = false;
            try
            {
                // The method either returns the service's answer or throws; the false set in the
                // catch is never returned.
                isF = BaseInfoServ.isFirstDeposit(vipId);
            }
            catch (Exception ex)
            {
                isF = false;
                throw ex;
            }
            return isF;
        }
        /// <summary>
        /// 插入会员流水并更新会员余额
        /// </summary>
        /// <param name="vipCashFlow"></param>
        public void InsertVipCashFlowAndUpdateBalance(VipCashFlowEntity vipCashFlow)
        {
            try
            {
                // Inserting the cash flow and updating the balance happen inside the one service
                // call, so this method cannot leave one done without the other on its own.
                BaseInfoServ.InsertVipCashFlowAndUpdateBalance(vipCashFlow);
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        #endregion
        #region 插入用户日志信息
        /// <summary>
        /// 插入用户日志信息
        /// </summary>
        /// <param name="data"></param>
        /// <param name="BranchId"></param>
        public bool WcfInsertUserLog(Dictionary<string, string> data, string BranchId)
        {
            // The log dictionary and branch id are passed to InsertUserLog; the method name here
            // differs from the service method it calls.
            return BaseInfoServ.InsertUserLog(data, BranchId);
        }

        #endregion
        public bool IsExistMobile(string vipId, string mobile)
        {
            // Forwards both ids, so the service can check the mobile number against VIPs other
            // than vipId.
            return BaseInfoServ.IsExistMobile(vipId, mobile);
        }
        /// <summary>
        /// 通过行业编号获取行业类型名（0美发1餐饮2ktv3零售）
        /// </summary>
        /// <param name="vipClsCardFlag"></param>
        /// <returns></returns>
        public string GetVipClsCardFlagName(string vipClsCardFlag)
        {
            // The code-to-name mapping is done by the service; this method only forwards the code.
            return BaseInfoServ.GetVipClsCardFlagName(vipClsCardFlag);
        }
        /// <summary>
        /// 获取零售单分单DataTable
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public DataTable GetRetailItemTableBySheet(string SheetId)
        {

            // The service returns a DataSet, and only its first table is used.
            DataSet dt = BaseInfoServ.GetRetailItemTableBySheet(SheetId);
            DataTable tbl = new DataTable();
            // When the DataSet is null or has no tables, an empty new DataTable is returned, so
            // callers get a table with no rows instead of null.
            if (dt != null && dt.Tables.Count > 0)
            {
                tbl = dt.Tables[0];
            }
            return tbl;
        }
        /// <summary>
        /// 获取零售单分单DataTable
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public DataTable GetRetailTableBySheet(string SheetId)
        {

            DataSet dt = BaseInfoServ.GetRetailTableBySheet(SheetId);
            // Same null and empty handling as GetRetailItemTableBySheet: only the first table, or
            // an empty table.
            DataTable tbl = new DataTable();
            if (dt != null && dt.Tables.Count > 0)
            {
                tbl = dt.Tables[0];
            }
            return tbl;
        }
        /// <summary>
        ///追销售退货单查询（仅在线）
        /// </summary>
        /// <param name="RetailId"></param>
        /// <param name="StorageId"></param>
        /// <returns></returns>
        public DataTable WcfSearchReturnRetail(string RetailId, string StorageId)
        {

            // The retail id and storage id go to SearchReturnRetail; the first table of the result
            // is returned, or an empty table when there is none.
            DataSet dt = BaseInfoServ.SearchReturnRetail(RetailId,StorageId);
            DataTable tbl = new DataTable();
            if (dt != null && dt.Tables.Count > 0)
            {
                tbl = dt.Tables[0];
            }
            return tbl;
        }
        /// <summary>
        /// 判断是否是SAAS模式
        /// </summary>
        /// <returns></returns>
        public bool IsSAAS()
        {
            // A missing CityPlatForm setting comes back as null, which gives false.
            string issaas = System.Configuration.ConfigurationManager.AppSettings["CityPlatForm"];
            // The comparison is exact and case-sensitive, so only the text true counts; True or
            // TRUE give false.
            return issaas == "true";
        }

        /// <summary>
        /// 获取socket推送端口
        /// </summary>
        /// <returns></returns>
        public int GetSocketServerPost()
        {
            int port = 0;
            // A missing WebSocketServerIpAddress setting gives null, and ToString on it throws
            // NullReferenceException.
            string socketAddress = System.Configuration.ConfigurationManager.AppSettings["WebSocketServerIpAddress"].ToString();
            // The port is the text after the last colon; for example "host:8181" gives LastIndexOf
            // 4, Substring(5, 4) gives "8181", and port is 8181. With no colon LastIndexOf is -1
            // and the whole string is parsed, and text that is not a number leaves port at 0.
            int.TryParse(socketAddress.Substring(socketAddress.LastIndexOf(":") + 1, socketAddress.Length - (socketAddress.LastIndexOf(":") + 1)), out port);
            return port;
        }

        /// <summary>
        /// 获取socket推送ip地址
        /// </summary>
        /// <returns></returns>
        public string GetSocketServerIp()
        {
            // Resolves the local host name and returns the first address in its list; on a machine
            // with several addresses, that one is whichever the resolver puts first.
            return Dns.GetHostByName(Dns.GetHostName()).AddressList[0].ToString();
        }

        /// <summary>
        /// 判断手机号是否登记
        /// </summary>
        /// <returns></returns>
        public bool IsExistMobileNum(string custId)
        {
            // The customer id is checked with IsExistCustId; the result is returned unchanged.
            return BaseInfoServ.IsExistCustId(custId);
        }
        /// <summary>
        /// 判断零售清单号是否存在
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public string IsExistRetailId(string sheetId, double Amount, string VipId)
        {
            // The sheet id, amount and VIP id are passed together, and the service's string answer
            // is returned as is.
            return BaseInfoServ.IsExistRetailId(sheetId, Amount, VipId);
        }
        /// <summary>
        ///上传POS版本哈希码
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="posId"></param>
        /// <param name="currentVersion"></param>
        public void UpLoadPosVersion(string branchId, string posId, string currentVersion)
        {
            // Forwards branch, POS and version to the service; nothing is returned and failures go
            // to the caller as exceptions.
            BaseInfoServ.UpLoadPosVersion(branchId, posId, currentVersion);
        }
        /// <summary>
        /// 提交赠票单
        /// </summary>
        /// <param name="pGiftEntityList"></param>
        /// <param name="retailEntityList"></param>
        /// <returns></returns>
        public bool saveGiftTicketActivityEntry(List<PromotionGiftEntity> pGiftEntityList, List<RetailEntryEntity> retailEntityList)
        {
             // The third argument is always the fixed string "00" on this path; callers cannot
             // choose it.
             return BaseInfoServ.saveGiftTicketActivityEntry(pGiftEntityList, retailEntityList,"00");
        }
        /// <summary>
        /// 会员使用赠票（更改赠票使用会员）
        /// </summary>
        /// <param name="GiftList"></param>
        /// <param name="VipId"></param>
        /// <returns></returns>
        public string GiftUseById(List<string> GiftList,string VipId, string retailSheetId)
        {

            // The gift ids, VIP id and retail sheet id go to the service, and its string result is
            // returned without change.
            return BaseInfoServ.GiftUseById(GiftList, VipId, retailSheetId);
        }
        /// <summary>
        ///验证操作员赊账权限
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        public bool IsCredit(string vipId, string operId)
        {
            // Both the VIP and operator ids go to the service, which decides whether credit is
            // allowed.
            return BaseInfoServ.IsCredit(vipId, operId);
        }
        /// <summary>
        /// 生成排序的赠票固定值
        /// </summary>
        /// <param name="sysId"></param>
        /// <param name="posId"></param>
        /// <param name="nowDate"></param>
        /// <returns></returns>
        public string NowMaxGiftId(string sysId, string posId, string nowDate)
        {
            string rs = string.Empty;
            try
            {
                // The id is built from the system id, POS id and date by the service.
                rs= BaseInfoServ.NowMaxGiftId(sysId, posId, nowDate);
            }
            catch (Exception ex)
            {
                // The error is logged before it is rethrown, so a failure is both recorded and
                // returned to the caller.
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return rs;
        }


        /// <summary>
        /// 获取零售门店
        /// </summary>
        /// <returns></returns>
        public DataTable GetRetailBranch()
        {
            DataTable tbl = new DataTable();
            try
            {
                // An empty string is always passed as the filter argument here.
                tbl = BaseInfoServ.GetRetailBranch("");
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return tbl;
        }
        /// <summary>
        ///验证网上订单是否存在非03号的单据（未处理订单）
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public bool WcfIsExistsNoUseSheet(string BranchId)
        {
            // The branch id goes to the service, which checks its online orders; the bool is
            // returned unchanged.
            return BaseInfoServ.WcfIsExistsNoUseSheet(BranchId);
        }

        #region 拆单
        /// <summary>
        /// 根据调出、调入门店获取配送点加盟店未支付的加盟店采购配送金额
        /// </summary>
        /// <param name="banchId"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        public double GetAlliedShopSheetNeedPayAmt(string banchId, string operId)
        {
            // The branch and operator ids are passed through; the unpaid amount is returned as the
            // service gives it.
            return BaseInfoServ.GetAlliedShopSheetNeedPayAmt(banchId, operId);
        }
        /// <summary>
        /// 根据商品清单计算配送金额
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="DestBranchId"></param>
        /// <param name="sheetDetailList"></param>
        /// <param name="SheetType"></param>
        /// <returns></returns>
        public double GetDeliveryAmtByList(string BranchId, string DestBranchId, List<SheetDetail> sheetDetailList, string SheetType)
        {
            // The amount is worked out by the service from the detail list, both branches and the
            // sheet type.
            return BaseInfoServ.GetDeliveryAmtByList(BranchId, DestBranchId, sheetDetailList, SheetType);
        }
        /// <summary>
        /// 根据调入调出门店获取已经预收的差价
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="DCBranchId"></param>
        /// <returns></returns>
        public double GetSumAliedShopAdvReceiptAmt(string BranchId, string DCBranchId)
        {
            // Returns the sum the service gives for the branch pair, with no rounding here.
            return BaseInfoServ.GetSumAliedShopAdvReceiptAmt(BranchId, DCBranchId);
        }
        /// <summary>
        /// 判断是否是无库存
        /// </summary>
        /// <returns></returns>
        public bool GetNoStockFlag(string BranchId, string ItemId, double ActualQty)
        {
            // ActualQty is passed with the branch and item, so the answer can depend on the
            // quantity asked for.
            return BaseInfoServ.GetNoStockFlag(BranchId, ItemId, ActualQty);
        }
        #endregion

        public DataTable GetVipRetailIndentByStr(string str, out string VipId)
        {
            // VipId is an out value filled by the service while it searches by str.
            return BaseInfoServ.GetVipRetailIndentByStr(str, out VipId);
        }

        public DataTable GetRetailByDeposit(string SheetId)
        {
            // Forwards the sheet id and returns the service's table unchanged.
            return BaseInfoServ.GetRetailByDeposit(SheetId);
        }

        public DataTable GetVipDepositFlow(string BranchId, string str, string dtStart, string dtEnd)
        {
            // The start and end dates are passed as strings; parsing and range checks happen in
            // the service.
            return BaseInfoServ.GetVipDepositFlow(BranchId, str, dtStart, dtEnd);
        }
        public DataSet GetUserClassInfo(string BranchId, string StorageId, string DutyTime, string OperId)
        {
            // Returns the whole DataSet, not only its first table as some methods above do.
            return BaseInfoServ.GetUserClassInfo(BranchId, StorageId, DutyTime, OperId);
        }

        public Dictionary<string,string> VipProInfoById(string VipId)
        {
            // The dictionary comes straight from the service; no keys are added or checked here.
            return BaseInfoServ.VipProInfoById(VipId);
        }

        public string ServerMultiVersion_Type()
        {
            // The version type string is returned as the service gives it.
            return BaseInfoServ.ServerMultiVersion_Type();
        }

        public DataTable GetAutoReplementList(string BranchId, string Mode, string BeginDate, string EndDate)
        {
            // Mode and the date strings are passed on unchanged with the branch id.
            return BaseInfoServ.GetAutoReplementList(BranchId, Mode, BeginDate, EndDate);
        }

        public DataTable GetBulletinContent(string BranchId, int MaxFlowId)
        {
            // MaxFlowId is passed so the service can return content after that point; this method
            // does not filter anything itself.
            return BaseInfoServ.GetBulletinContent(BranchId, MaxFlowId);
        }
        public void GetVipDayMonthRetailNum(bool isGift, string ItemId, string Barcode, string VipId, string PromotionId, 
            ref double VipDayLimitNum, ref double VipMonthLimitNum, ref double VipBetweenLimitNum, ref int LimitedTimes)
        {
             // The ref parameters are handed to the service as out arguments, so their incoming
             // values are ignored and every one of them is overwritten by the service.
             BaseInfoServ.GetVipDayMonthRetailNum(isGift, ItemId, Barcode, VipId, PromotionId, out VipDayLimitNum, out VipMonthLimitNum, out VipBetweenLimitNum, out LimitedTimes);
        }

        public List<string> GetPosPayMentList()
        {
           // The list is returned as the service gives it.
           return BaseInfoServ.GetPosPayMentList();
        }

        public DataSet GetFirstTranToXml(string sqlStr)
        {
            // The SQL text arrives encrypted and is decrypted with StreamUtil.Decrypt and a fixed
            // key before it reaches the service, so every caller has to send it in that encrypted
            // form.
            sqlStr = StreamUtil.Decrypt(sqlStr, "YOUR_KEY");
            return BaseInfoServ.GetFirstTranToXml(sqlStr);
        }

        /// <summary>
        /// 会员支付
        /// </summary>
        /// <param name="VipSettleXml"></param>
        /// <returns></returns>
        public bool VipSettleExec(XElement VipSettleXml)
        {
           // The XML element goes to the service whole; this method reads none of its content.
           return BaseInfoServ.VipSettleExec(VipSettleXml);
        }

        /// <summary>
        /// 线上押金上传
        /// </summary>
        /// <param name="depositObj"></param>
        /// <returns></returns>
        public bool UploadDeposit(DepositEntity depositObj)
        {
            // The deposit entity is forwarded unchanged and the service's bool is returned.
            return BaseInfoServ.UploadDeposit(depositObj);
        }

        /// <summary>
        /// 库存商品入库（POS库房订货用）
        /// </summary>
        /// <param name="BranchId">门店</param>
        /// <param name="POSStorageId">POS仓库号</param>
        /// <param name="OperId">操作员</param>
        /// <param name="dic">ItemId-库房商品数量字段</param>
        /// <returns></returns>
        public bool ItemReceive(string BranchId, string POSStorageId,string OperId, Dictionary<string, double> dic)
        {
            bool isIn = false;
            try
            {
                // The dictionary maps item ids to quantities and goes to the service whole,
                // together with the branch, storage and operator.
                isIn = BaseInfoServ.ItemReceive(BranchId, POSStorageId, OperId, dic);
            }
            catch (Exception ex)
            {
                // Logged before rethrowing, as in the other methods of this group.
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return isIn;

        }

        public bool ExistsApproveReceiving(string deliveryId)
        {
            // Returns the service's answer for the delivery id without change.
            return BaseInfoServ.ExistsApproveReceiving(deliveryId);
        }

        public string UpLoadFileInfo(CustomFileInfo fileInfo)
        {
            string pathname = "";
            try
            {
                // Files are written under a Log folder in the site's root, found through
                // HostingEnvironment.MapPath.
                pathname = HostingEnvironment.MapPath("~/") + "Log\\";
                string baseDir = Path.GetFullPath(pathname);
                // GetFullPath folds any ".." parts of the name, and Path.Combine gives the name
                // alone when it is a rooted path, so the result can point outside the Log folder.
                string filePath = Path.GetFullPath(Path.Combine(baseDir, fileInfo.Name));
                // Any full path that does not start with the Log folder path, compared without
                // case, is refused; for example a name of "..\x.txt" resolves one level up and
                // throws.
                if (!filePath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    throw new UnauthorizedAccessException("File name is outside the log folder: " + fileInfo.Name);
                }
                // OpenOrCreate keeps what the file already holds, so each call writes its chunk
                // into the existing file at the given offset instead of starting over.
                FileStream fs1 = new FileStream(filePath, FileMode.OpenOrCreate);
                long offset = fileInfo.OffSet;
                BinaryWriter w = new BinaryWriter(fs1, Encoding.UTF8);
                // Seek takes an int, so the long offset is narrowed here and has to stay within
                // int range.
                w.Seek((int)offset, SeekOrigin.Begin);
                // SendByte is written as raw bytes; the UTF8 encoding given to the writer applies
                // only to strings.
                w.Write(fileInfo.SendByte);
                // OffSet is set to the file's length after the write and SendByte is cleared, on
                // the object passed in.
                fileInfo.OffSet = fs1.Length;
                fileInfo.SendByte = null;
                w.Close();
                fs1.Close();
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                // throw without an argument rethrows the same exception after it has been logged.
                throw;
            }
            // The Log folder path is returned, not the full path of the written file.
            return pathname;
        }

        public  List<SysLogEntity> InsertSysLogEntity(List<SysLogEntity> list, string key)
        {
            // The list goes to the service and the list it returns is passed back; the key
            // parameter is not passed on.
            return BaseInfoServ.InsertSysLogEntity(list);
        }

        public List<EvtatixRefundQuestionEntity> InsertEvtatixRefundQuestionEntity(List<EvtatixRefundQuestionEntity> list, string key)
        {
            // Same pattern as InsertSysLogEntity, for refund question entities.
            return BaseInfoServ.InsertEvtatixRefundQuestionEntity(list);
        }
        /// <summary>
        /// 获取POS小票图片列表
        /// </summary>
        /// <returns></returns>
        public List<POSTemplatePicEntity> GetPOSTemplatePicEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<POSTemplatePicEntity> list = new List<POSTemplatePicEntity>();
            try
            {
                // The first table of the returned DataSet is turned into entities, so a DataSet
                // with no tables throws here; maxFlowId is set by the service call.
                list = XmlSendResult.ToEntityList<POSTemplatePicEntity>(BaseInfoServ.GetSysPOSTemplatePic(flowId, out maxFlowId).Tables[0]);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw (ex);
            }
            return list;
        }

        public DataTable GetDutyTimeBeginEndDate(string BeginDutyTime, string EndDutyTime, string OperId, string BranchId)
        {
            // The duty-time range, operator and branch go to the service unchanged.
            return BaseInfoServ.GetDutyTimeBeginEndDate(BeginDutyTime, EndDutyTime, OperId, BranchId);
        }

        public bool IsPosVoucherHasQuote(string sheetType, string voucherId, ref string msg)
        {
            // msg is passed by ref, so the service can set a message that the caller then reads.
            return BaseInfoServ.IsPosVoucherHasQuote(sheetType, voucherId, ref msg);
        }

        public bool GetRedStateFlag(string sheetId, ref string msg)
        {
            // As with IsPosVoucherHasQuote, the service can return a message through msg.
            return BaseInfoServ.GetRedStateFlag(sheetId, ref msg);
        }


        /// <summary>
        /// 获取阿里支付/微信支付交易参数
        /// </summary>
        /// <returns></returns>
        public List<ZFBRetailEntryEntity> GetZFBRetailEntry(string SheetId, string PayType)
        {
            List<ZFBRetailEntryEntity> list = new List<ZFBRetailEntryEntity>();
            try
            {
                // The rows of the first table become ZFBRetailEntryEntity objects; when the call
                // throws, the error is logged and rethrown.
                list = XmlSendResult.ToEntityList<ZFBRetailEntryEntity>(BaseInfoServ.GetZFBRetailEntry(SheetId, PayType).Tables[0]);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw (ex);
            }
            return list;
        }


        public List<RetailPayEntity> GetTkRetailPayListById(string id)
        {
            List<RetailPayEntity> list = new List<RetailPayEntity>();
            try
            {
                // Reads pay rows through GetTkRetailPayListById, a separate service method from
                // GetRetailPayListById below.
                list = XmlSendResult.ToEntityList<RetailPayEntity>(BaseInfoServ.GetTkRetailPayListById(id).Tables[0]);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw (ex);
            }
            return list;
        }

        public List<RetailPayEntity> GetRetailPayListById(string id)
        {
            List<RetailPayEntity> list = new List<RetailPayEntity>();
            try
            {
                // The first table of the service's DataSet is mapped to RetailPayEntity objects.
                list = XmlSendResult.ToEntityList<RetailPayEntity>(BaseInfoServ.GetRetailPayListById(id).Tables[0]);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw (ex);
            }
            return list;
        }

        public RetailEntity GetRetailEntityById(string Id)
        {
            RetailEntity entity = new RetailEntity();
            // The entity comes from ShopSheetServ, not BaseInfoServ, and is returned as that
            // service gives it.
            return ShopSheetServ.GetRetailEntityById(Id);
        }


        public List<GiftTicketClsEntity> GetGiftTicket(string VipId, string BranchId)
        {
            // The VIP and branch ids are passed through and the list is returned without change.
            return BaseInfoServ.GetGiftTicket(VipId, BranchId);
        }

        public bool GetSysSoftWareAuthInfo(ref string message)
        {
            try
            {
                // message is passed by ref, so the service's text reaches the caller along with
                // the bool.
                return  BaseInfoServ.GetSysSoftWareAuthInfo(ref message);
            }
            catch (Exception ex)
            {
                // Logged through the fully named LogConfig.LogHelper before rethrowing.
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }


        public DataSet GetVipList(string where)
        {
            // The where text goes to the service unchanged.
            return BaseInfoServ.GetVipList(where);
        }

        public DataSet GetBaseInfoByIdOrName(string type, string filter, string state, string where)
        {
            // All four filter strings are passed as they are; how they are combined is up to the
            // service.
            return BaseInfoServ.GetBaseInfoByIdOrName(type, filter, state, where);
        }

        public DataSet GetDictTableByType(string type)
        {
            // Returns the whole DataSet for the given type.
            return BaseInfoServ.GetDictTableByType(type);
        }

        public bool SaveNewItemApplyEntity(NewItemApplyEntity newItem, ref string errMsg)
        {
            // errMsg is by ref, so a message from the service comes back with the result.
            return BaseInfoServ.SaveNewItemApplyEntity(newItem, ref errMsg);
        }


        public bool ReturnVipConsumeItem(string VipId,string OperId, string OperBranchId,List<VipConsumeItemEntity> returnList)
        {
            // The return list goes to the service together with the VIP, operator and branch.
            return BaseInfoServ.ReturnVipConsumeItem(VipId, OperId, OperBranchId, returnList);
        }

        /// <summary>
        /// 验证充值方案是否可用
        /// </summary>
        /// <param name="RechargeSchemeId"></param>
        /// <returns></returns>
        public bool ValidateRechargeScheme(string RechargeSchemeId)
        {
            // The scheme id is checked by the service; the bool is returned as is.
            return BaseInfoServ.ValidateRechargeScheme(RechargeSchemeId);
        }

        /// <summary>
        /// 实时获取外卖估清信息
        /// </summary>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public DataTable GetEvtatixFullOrSoldOutByBranchId(string branchId)
        {
            // The branch id is passed on and the table is returned unchanged.
            return BaseInfoServ.GetEvtatixFullOrSoldOutByBranchId(branchId);
        }

        /// <summary>
        /// 收银机发单原子操作标记商品估清状态
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public bool UpdateEvtatixItemStockFlag(string branchId,string itemId)
        {
            // Forwards the branch and item ids; the service's bool is returned.
            return BaseInfoServ.UpdateEvtatixItemStockFlag(branchId, itemId);
        }


        /// <summary>
        /// 获取双屏轮播信息
        /// </summary>
        /// <returns></returns>
        public List<DoubleScreenFileEntity> GetDoubleScreenFileEntity(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<DoubleScreenFileEntity> list = new List<DoubleScreenFileEntity>();
            try
            {
                // Unlike the template-picture method, branchId is passed to the service here; the
                // first table becomes DoubleScreenFileEntity objects.
                list = XmlSendResult.ToEntityList<DoubleScreenFileEntity>(BaseInfoServ.GetDoubleScreenFileEntity(flowId, out maxFlowId, branchId).Tables[0]);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw (ex);
            }
            return list;
        }
        public OperatorEntity SearchOperatorByWeixinId(string WeixinId)
        {
            List<OperatorEntity> operList = new List<OperatorEntity>();
            try
            {
                // A null table or one with no rows leaves operList empty.
                DataTable tbl = BaseInfoServ.SearchOperatorByWeixinId(WeixinId);
                if (tbl != null && tbl.Rows.Count > 0)
                {
                    operList = XmlSendResult.ToEntityList<OperatorEntity>(tbl);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw (ex);
            }
            // With no matching operator a new default OperatorEntity is returned instead of null;
            // otherwise only the first match is returned.
            if (operList.Count <= 0)
            {
                return new OperatorEntity();
            }
            else
            {
                return operList[0];
            }
        }

        #region 非营业流水

        /// <summary>
        /// 插入非营业流水
        /// </summary>
        /// <param name="list"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string InsertNonBusinessFlowEntity(List<NonBusinessFlowEntity> list, string key)
        {
            try
            {
                // The list goes to ShopSheetServ; the key parameter is not passed on.
                return ShopSheetServ.InsertNonBusinessFlowEntity(list);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw (ex);
            }
        }
        #endregion 非营业流水

        public DataTable GetVipCostUserCount(string sheetNo,ref string errorStr)
        {
            // errorStr is by ref, so the service can return error text alongside the table.
            return BaseInfoServ.GetVipCostUserCount(sheetNo, ref errorStr);

        }

        #endregion 商店后台调用接口
    }
}
