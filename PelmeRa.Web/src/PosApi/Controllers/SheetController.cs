/*
 * Exposes point-of-sale sheet (document) operations as ASP.NET Web API actions: lookups, price
 * queries, sheet numbering, combined save-and-approve calls for delivery, transfer, stock-taking,
 * sales and pricing sheets, and pull endpoints that return header sheets with their detail lines
 * attached. Nearly every action is a thin pass-through that unpacks a request object or query
 * parameters, calls BaseInfoServ or ShopSheetServ, and returns the result, and the controller
 * keeps no state between calls. Where a service reports through ref or out parameters, the action
 * copies those values into a response object after the call returns. The pull endpoints read a
 * DataSet whose first table holds sheet headers and whose second holds detail rows, convert both
 * with XmlSendResult.ToEntityList, and group the details under their header by comparing sheet ids
 * as strings.
 */
using Quanerel.Core;
using ElleRio.Api;
using ElleRio.Sheet;
using MireLio.BLL.Shop;
using MireLio.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;

namespace PelmeRa.Web.PosApi.Controllers
{
    /// <summary>
    /// Each action's verb comes from [HttpGet] or [HttpPost]. Under Web API's default binding, the
    /// simple parameters of GET actions are read from the query string, and the single complex
    /// parameter of POST actions is read from the request body. The class declares no fields; all
    /// work is delegated to BaseInfoServ or ShopSheetServ.
    /// </summary>
    public class SheetController : BaseApiController
    {
        #region 销售分销及其他单据接口

        #region 单据表格相关
        /// <summary>
        /// 根据Sql获得数据表
        /// Dictionary<string, string>
        /// Key=Sql,Value=具体Sal语句
        /// </summary>
        /// <param name="searchParam"></param>
        /// <returns></returns>
        [HttpPost]
        public DataTable GetTableBySql(Dictionary<string, string> searchParam)
        {
            // Every value in the posted dictionary arrives encrypted and is decrypted in place.
            // The service then receives this same dictionary instance, with the same keys and the
            // decrypted values.
            try
            {
                // The count is read once. Overwriting values under keys that already exist never
                // changes it, so the loop bound stays valid for every pass.
                var keys = searchParam.Count;
                for (int i = 0; i < keys; i++)
                {
                    // ElementAt starts a fresh enumeration of the dictionary on each call, so
                    // replacing a value in the previous pass does not disturb this pass, though
                    // each lookup walks from the start. With two entries, pass 0 reads and
                    // replaces the first pair and pass 1 the second.
                    var keyValue = searchParam.ElementAt(i);
                    // All entries are decrypted with one fixed key string. If StreamUtil.Decrypt
                    // throws partway, the values already replaced stay decrypted, and the
                    // exception leaves the loop before the service call.
                    searchParam[keyValue.Key] = StreamUtil.Decrypt(keyValue.Value, "CHANGEME");
                }
                // This line is reached only after every value has been decrypted, so the service
                // never gets a dictionary that still holds encrypted entries.
                return BaseInfoServ.GetTableBySql(searchParam);
            }
            catch (Exception err)
            {
                // The catch rethrows the caught exception object itself, so callers see the same
                // exception type and message as if there were no try block. The other actions that
                // wrap their service call follow the same pattern.
                throw err;
            }
        }



        /// <summary>
        /// 批量删除单据凭证信息
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        [HttpGet]
        public bool DeletePosSheetInfo(string sheetType, string SheetId)
        {
            // Sheet type and id are passed straight through. The boolean is the service's own flag
            // and becomes the response body.
            return BaseInfoServ.DeletePosSheetInfo(sheetType, SheetId);
        }


        /// <summary>
        /// 单据获取单号
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="OperBranchId"></param>
        /// <returns></returns>
        [HttpGet]
        public string GetSheetNo(string sheetType, string OperBranchId)
        {
            // C# requires the service to assign an out argument before it returns, so this initial
            // empty string is always overwritten.
            string SheetCode = "";
            // The service is called as a statement, so only the sheet number written through the
            // out argument reaches the client.
            BaseInfoServ.GetSheetNo(sheetType, OperBranchId, out SheetCode);
            return SheetCode;
        }

        /// <summary>
        ///  门店总店是否存在POS单据未审批
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="sheetType"></param>
        /// <param name="approveOper"></param>
        /// <returns></returns>
        [HttpGet]
        public MsgBoolResponse HasMuApproveOneLever(string branchId, string sheetType, string approveOper)
        {
            // strMsg is passed by ref, which lets the service report a reason text alongside the
            // boolean.
            string strMsg = string.Empty;
            // Object initializer assignments run in the order written. Result is evaluated first,
            // which runs the service and fills strMsg, and only then is Msg read, so it carries
            // the message from this call. With the two lines swapped, Msg would always be the
            // empty string.
            return new MsgBoolResponse()
            {
                Result = BaseInfoServ.HasMuApproveOneLever(branchId, sheetType, approveOper, ref strMsg),
                Msg = strMsg
            };
        }

        /// <summary>
        /// 通用单处理明细分页数据表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public DataTable GetVoucherCTTable(GetVoucherCTTableRequest request)
        {
            try
            {
                // The text in request.Sql goes to the service unchanged. Unlike GetTableBySql, no
                // decryption step runs here.
                return BaseInfoServ.GetVoucherCTTable(request.Sql);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 调整（进货、配送）通用函数
        /// 读取订单货品分页
        /// </summary>
        /// <param name="voucherId"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetStockPretakingItemList(string voucherId, string branchId)
        {
            // Both ids come from the query string. The returned DataTable is serialized as it is,
            // so its columns are whatever the service query produces.
            return BaseInfoServ.GetStockPretakingItemList(voucherId, branchId);
        }

        /// <summary>
        /// POS单据取得单据数据表
        /// 根据条件获得一DataTable
        /// </summary>
        /// <param name="selectParam"></param>
        /// <returns></returns>
        [HttpPost]
        public DataTable GetVoucherTable(Dictionary<string, string> selectParam)
        {
            try
            {
                // The dictionary of filter values is forwarded unchanged, without the decryption
                // used by GetTableBySql.
                return BaseInfoServ.GetVoucherTable(selectParam);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 是否单据生成单据，若生成返回true
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="voucherId"></param>
        /// <returns></returns>
        [HttpGet]
        public MsgBoolResponse IsPosVoucherHasQuote(string sheetType, string voucherId)
        {
            // Uses the same ref pattern as HasMuApproveOneLever. Result is assigned before Msg, so
            // the message returned is the one filled during this check.
            string strMsg = string.Empty;
            return new MsgBoolResponse()
            {
                Result = BaseInfoServ.IsPosVoucherHasQuote(sheetType, voucherId, ref strMsg),
                Msg = strMsg
            };
        }
        /// <summary>
        ///采购订单红冲获取是否可以红冲（true )和错误消息
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        [HttpGet]
        public MsgBoolResponse GetRedStateFlag(string sheetId)
        {
            // The boolean says whether the purchase order may be red-reversed. strMsg, filled by
            // the service through ref, carries the accompanying message, for example the reason
            // for a refusal.
            string strMsg = string.Empty;
            return new MsgBoolResponse()
            {
                Result = BaseInfoServ.GetRedStateFlag(sheetId, ref strMsg),
                Msg = strMsg
            };
        }
        /// <summary>
        /// 存在某一摘要码的记录判断
        /// </summary>
        /// <param name="table"></param>
        /// <param name="voucherId"></param>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        [HttpGet]
        public bool ExistsVoucherId(string table, string voucherId, string SheetId)
        {
            // The caller supplies the table name, which is passed through unchanged, so the same
            // action can check several tables.
            return BaseInfoServ.ExistsVoucherId(table, voucherId, SheetId);
        }
        #endregion
        #region  配送收货
        /// <summary>
        /// 配送收货新增并审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApproveDeliveryReceiving(SaveAndApproveDeliveryReceivingRequest req)
        {
            try
            {
                // The header and its detail list travel in one POST body and go to the service
                // together, so saving and approving happen in a single call. If req is null,
                // reading its members throws inside the try, and the catch rethrows that
                // exception.
                return BaseInfoServ.SaveAndApproveDeliveryReceiving(req.DeliveryReceiving, req.SheetDetailList);
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        #endregion
        #region 配送退货
        /// <summary>
        /// 配送退货保存新增并审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApproveDeliveryReturning(SaveAndApproveDeliveryReturningRequest req)
        {
            try
            {
                // This has the same shape as delivery receiving: the returning header and its
                // detail lines go to the service together.
                return BaseInfoServ.SaveAndApproveDeliveryReturning(req.DeliveryReturning, req.SheetDetailList);
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        #endregion
        #region 配送退货申请
        /// <summary>
        /// 配送退货申请新增并审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApproveDeliveryReturnRequest(SaveAndApproveDeliveryReBackRequest req)
        {
            try
            {
                // Only the DeliveryReturnRequest header and the detail list are taken from the
                // request object.
                return BaseInfoServ.SaveAndApproveDeliveryReturnRequest(req.DeliveryReturnRequest, req.SheetDetailList);
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        #endregion

        #region 询价申请和询价管理

        /// <summary>
        /// 是否存在未关联的申请单
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        [HttpGet]
        public bool WcfIsExistsNoUseSheet(string BranchId)
        {
            // The service's answer for the branch is returned directly, with no try block around
            // the call.
            return BaseInfoServ.WcfIsExistsNoUseSheet(BranchId);
        }

        #endregion

        #region DeliveryAmt
        /// <summary>
        /// POSHelper调用获取联盟店加盟商需支付金额
        /// </summary>
        /// <param name="banchId"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        [HttpGet]
        public double GetAlliedShopSheetNeedPayAmt(string banchId, string operId)
        {
            // The parameter is spelled banchId and is bound by that name from the query string, so
            // clients must send banchId.
            return BaseInfoServ.GetAlliedShopSheetNeedPayAmt(banchId, operId);
        }

        /// <summary>
        /// 按实体返回配送货品成本
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public double GetDeliveryAmtByList(SheetEnquiryRequest req)
        {
            // Four fields of the posted request are unpacked in the order the service signature
            // expects: BranchId, DestBranchId, SheetDetailList, SheetType.
            return BaseInfoServ.GetDeliveryAmtByList(req.BranchId, req.DestBranchId, req.SheetDetailList, req.SheetType);
        }
        #endregion

        #region 品牌管理
        /// <summary>
        /// 自动补货列表
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="Mode"></param>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetAutoReplementList(string BranchId, string Mode, string BeginDate, string EndDate)
        {
            // The dates arrive as strings and are not parsed here, so the format the service
            // accepts decides what clients must send.
            return BaseInfoServ.GetAutoReplementList(BranchId, Mode, BeginDate, EndDate);
        }
        /// <summary>
        /// POSHelper获取门店自动补货订单
        ///  PosApi_ServiceClient.GetEnquiryRequestRecord
        /// </summary>
        /// <param name="searchParam"></param>
        /// <returns></returns>
        [HttpPost]
        public bool GetEnquiryRequestRecord(Dictionary<string, string> searchParam)
        {
            try
            {
                // Only the service's boolean is returned; this action sends back no rows.
                return BaseInfoServ.GetEnquiryRequestRecord(searchParam);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// POSHelper积分换购商品
        /// PosApi_ServiceClient.CheckBranchItemIdByZC
        /// </summary>
        /// <param name="searchParam"></param>
        /// <returns></returns>
        [HttpPost]
        public bool CheckBranchItemIdByZC(Dictionary<string, string> searchParam)
        {
            try
            {
                // The posted dictionary is forwarded as it is; the keys it must contain are
                // defined by the service.
                return BaseInfoServ.CheckBranchItemIdByZC(searchParam);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// POSHelper POS售价调整新增并审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApprovePriceAdjust(SaveAndApprovePriceAdjustRequest req)
        {
            try
            {
                // The price-adjust header and its per-branch item list come from the same request
                // body and go to the service together.
                return BaseInfoServ.SaveAndApprovePriceAdjust(req.PriceAdjust, req.ItemBranchEntityList);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 客户扣款减发客户结算添加
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool InsertCustSettle(InsertCustSettleRequest req)
        {
            try
            {
                // Three request members are forwarded in one call: the sales ticket, the payment
                // list and EvtatixInfo.
                return BaseInfoServ.InsertCustSettle(req.SalesTicket, req.ListPay, req.EvtatixInfo);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 销售小票新增修改并审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public SaveAndApproveSalesTicketResponse SaveAndApproveSalesTicket(SaveAndApproveSalesTicketRequest req)
        {
            try
            {
                // A property cannot be passed by ref, so the ticket is first copied into a local.
                // The service may then update or replace it through the ref argument.
                var salesTicket = req.SalesTicket;
                // Result is assigned before SalesTicket, so the ticket sent back is the one left
                // in the local after the service ran. If the service reassigned it, the client
                // receives the new object rather than the posted one.
                return new SaveAndApproveSalesTicketResponse
                {
                    Result = BaseInfoServ.SaveAndApproveSalesTicket(ref salesTicket, req.SheetDetailList),
                    SalesTicket = salesTicket,
                };
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 获取明细货品中不为空的批号列表
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        [HttpGet]
        public List<string> GetBatchListItemId(string sheetId)
        {
            try
            {
                // The service returns a DataTable, and each row's ItemId column is projected to a
                // string. Field<string> yields null for a DBNull cell, and an empty table gives an
                // empty list. A table without an ItemId column makes Field throw, and the catch
                // rethrows that exception.
                return BaseInfoServ.GetBatchListItemId(sheetId).AsEnumerable().Select(r => r.Field<string>("ItemId")).ToList();
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 批次是否有效
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        [HttpGet]
        public bool IsEffectiveBatch(string batchId)
        {
            try
            {
                // The batch id from the query string goes straight through; the flag returned is
                // the service's verdict.
                return BaseInfoServ.IsEffectiveBatch(batchId);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 库存调整并审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApproveStockAdjust(SaveAndApproveStockAdjustRequest req)
        {
            try
            {
                // The stock-adjust header and its detail lines are forwarded together from the
                // request body.
                return BaseInfoServ.SaveAndApproveStockAdjust(req.StockAdjust, req.SheetDetailList);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 获取结算价格
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="supplierId"></param>
        /// <param name="branchId"></param>
        /// <param name="itemId"></param>
        /// <param name="barCode"></param>
        /// <returns></returns>
        [HttpGet]
        public double GetItemPurchasePrice(string sheetType, string supplierId, string branchId, string itemId, string barCode)
        {
            try
            {
                // Both itemId and barCode are forwarded along with the supplier and branch. The
                // service decides how they are used to price the item.
                return BaseInfoServ.GetItemPurchasePrice(sheetType, supplierId, branchId, itemId, barCode);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 获取配送货品成本
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="branchId"></param>
        /// <param name="dcBranchId"></param>
        /// <param name="itemId"></param>
        /// <param name="barCode"></param>
        /// <returns></returns>
        [HttpGet]
        public double GetItemDeliveryPrice(string sheetType, string branchId, string dcBranchId, string itemId, string barCode)
        {
            try
            {
                // Same argument shape as GetItemPurchasePrice, with a distribution-centre branch
                // in place of the supplier.
                return BaseInfoServ.GetItemDeliveryPrice(sheetType, branchId, dcBranchId, itemId, barCode);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 获取售价
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="customerId"></param>
        /// <param name="branchId"></param>
        /// <param name="itemId"></param>
        /// <param name="barCode"></param>
        /// <returns></returns>
        [HttpGet]
        public double GetItemSalesPrice(string sheetType, string customerId, string branchId, string itemId, string barCode)
        {
            try
            {
                // Same argument shape again, with a customer id in place of the supplier,
                // returning the sales price.
                return BaseInfoServ.GetItemSalesPrice(sheetType, customerId, branchId, itemId, barCode);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 采购订单状态
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [HttpGet]
        public string GetPurchaseOrderStatus(string Id)
        {
            try
            {
                // The status string is returned as the service gives it, with no translation here.
                return BaseInfoServ.GetPurchaseOrderStatus(Id);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 供应商送货收货新增修改并审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public SaveAndApproveSupplierDeliveryReceivingResponse SaveAndApproveSupplierDeliveryReceiving(SaveAndApproveSupplierDeliveryReceivingRequest req)
        {
            try
            {
                // The response is built first so that Result and ItemIds can be filled in two
                // steps.
                SaveAndApproveSupplierDeliveryReceivingResponse res = new SaveAndApproveSupplierDeliveryReceivingResponse();
                // itemIds must be a local because a property cannot be passed as an out argument.
                string itemIds = string.Empty;
                // PurchasePriceFlag is forwarded with the sheet. The service writes a string of
                // item ids into the out argument, and the next line copies it to the response.
                res.Result = BaseInfoServ.SaveAndApproveSupplierDeliveryReceiving(req.ReceivingNote, req.SheetDetailList, req.PurchasePriceFlag, out itemIds);
                res.ItemIds = itemIds;
                return res;
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 移库收货新增并审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApproveTransferIn(SaveAndApproveTransferInternaRequest req)
        {
            try
            {
                // Transfer-in header and detail lines are forwarded together.
                return BaseInfoServ.SaveAndApproveTransferIn(req.TransferIn, req.SheetDetailList);
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// 移库发货新增并审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApproveTransferOut(SaveAndApproveTransferOutRequest req)
        {
            try
            {
                // Transfer-out header and detail lines are forwarded together.
                return BaseInfoServ.SaveAndApproveTransferOut(req.TransferOut, req.SheetDetailList);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 移库申请新增并审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApproveTransferRequest(SaveAndApproveTransferRequestRequest req)
        {
            try
            {
                // Transfer-request header and detail lines are forwarded together.
                return BaseInfoServ.SaveAndApproveTransferRequest(req.TransferRequest, req.SheetDetailList);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 批次调整
        /// </summary>
        /// <param name="operId"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="branchId"></param>
        /// <param name="sheetType"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetBatchListByParam(string operId, string beginDate, string endDate, string branchId, string sheetType)
        {
            // There is no try block here, so a service exception propagates directly. Callers see
            // the same result as with the wrapped actions.
            return BaseInfoServ.GetBatchListByParam(operId, beginDate, endDate, branchId, sheetType);
        }

        /// <summary>
        /// 组合拆分
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetBOM(string Id, string BranchId)
        {
            try
            {
                // Looks up combine/split data by id within a branch.
                return BaseInfoServ.GetBOM(Id, BranchId);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 取得客户列表
        /// </summary>
        /// <param name="operId"></param>
        /// <param name="operBranchId"></param>
        /// <param name="branchId"></param>
        /// <param name="sheetType"></param>
        /// <param name="CustomerId"></param>
        /// <param name="CustomerName"></param>
        /// <param name="Mobile"></param>
        /// <param name="SuperGrantFlag"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetCustomerListByParam(string operId, string operBranchId, string branchId, string sheetType, string CustomerId, string CustomerName, string Mobile, string SuperGrantFlag)
        {
            try
            {
                // The four customer search fields are packed into a dictionary under fixed keys
                // that the service reads. The keys are distinct literals, so Add cannot raise a
                // duplicate-key error.
                Dictionary<string, string> searchParam = new Dictionary<string, string>();
                searchParam.Add("CustomerId", CustomerId);
                searchParam.Add("CustomerName", CustomerName);
                searchParam.Add("Mobile", Mobile);
                searchParam.Add("SuperGrantFlag", SuperGrantFlag);
                // The remaining four values go as separate arguments, so the service receives both
                // the positional ids and the dictionary.
                return BaseInfoServ.GetCustomerListByParam(operId, operBranchId, branchId, sheetType, searchParam);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 询价模板
        /// </summary>
        /// <param name="TemplateId"></param>
        /// <param name="TemplateName"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetEnquiryTemplate(string TemplateId, string TemplateName)
        {
            try
            {
                // Template id and name are both passed; how they filter the rows is up to the
                // service.
                return BaseInfoServ.GetEnquiryTemplate(TemplateId, TemplateName);
            }
            catch (Exception err)
            {
                throw err;
            }
        }


        /// <summary>
        /// 退货原因
        /// </summary>
        /// <param name="ReasonStr"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetReturnReason(string ReasonStr)
        {
            try
            {
                // The reason text from the query string is forwarded unchanged.
                return BaseInfoServ.GetReturnReason(ReasonStr);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 取得单据列表
        /// </summary>
        /// <param name="searchParam"></param>
        /// <returns></returns>
        [HttpPost]
        public DataTable GetVoucherListByParam(Dictionary<string, string> searchParam)
        {
            try
            {
                // The filter dictionary is forwarded unchanged; its expected keys are defined by
                // the service.
                return BaseInfoServ.GetVoucherListByParam(searchParam);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        #endregion
        #region 库存盘点
        /// <summary>
        /// 盘点单保存新增并审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApproveStockTaking(SaveAndApproveStockTakingRequest req)
        {
            try
            {
                // ItemAndItemQty carries the counted items and is forwarded together with the
                // stock-taking header.
                return BaseInfoServ.SaveAndApproveStockTaking(req.StockTaking, req.ItemAndItemQty);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 简易盘点新增保存并审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApproveBriefStockTaking(SaveAndApproveBriefStockTakingRequest req)
        {
            try
            {
                // The brief stock-taking header goes to the service together with its item
                // quantities.
                return BaseInfoServ.SaveAndApproveBriefStockTaking(req.BriefStockTaking, req.ItemAndItemQty);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 门店清货盘点处理
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApproveClearOutStockTaking(SaveAndApproveClearOutStockTakingRequest req)
        {
            try
            {
                // The clear-out header goes to the service together with its item quantities.
                return BaseInfoServ.SaveAndApproveClearOutStockTaking(req.ClearOutStockTaking, req.ItemAndItemQty);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 批量货品盘点处理
        /// </summary>
        /// <param name="bulkItemSheet"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApproveBulkItemStocktaking(BulkItemStocktakingEntity bulkItemSheet)
        {
            // The whole posted entity is the sheet. It is handed over without unpacking and
            // without a try block.
            return BaseInfoServ.SaveAndApproveBulkItemStocktaking(bulkItemSheet);
        }
        /// <summary>
        /// 货品加工单处理
        /// </summary>
        /// <param name="Pro"></param>
        /// <returns></returns>  
        [HttpPost]
        public string SaveAndApproveProcessing(ProcessingEntity Pro)
        {
            try
            {
                // Unlike most save-and-approve actions, this one returns the service's string
                // rather than a bool.
                return BaseInfoServ.SaveAndApproveProcessing(Pro);
            }
            catch (Exception err)
            {
                throw err;
            }
        }


        /// <summary>
        /// 组合拆分处理
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetBOMEntry(string Id)
        {
            try
            {
                // Reads combine/split entries by id alone, with no branch argument.
                return BaseInfoServ.GetBOMEntry(Id);
            }
            catch (Exception err)
            {
                throw err;
            }
        }



        //25.询价模板
        //Shop_PosHelper.ShopSheetServ.GetEnquiryTemplate
        [HttpGet]
        public SyncListResponse<EnquiryTemplateEntity> GetEnquiryTemplateEntity(int flowId, string key, string branchId)
        {
            // maxFlowId is filled by the service through out and sent back as MaxFlowId alongside
            // the list.
            int maxFlowId = 0;
            SyncListResponse<EnquiryTemplateEntity> res = new SyncListResponse<EnquiryTemplateEntity>();
            List<EnquiryTemplateEntryEntity> details = new List<EnquiryTemplateEntryEntity>();

            // The service receives flowId. The first table of the DataSet is read as templates,
            // and the second, when present, as template lines.
            DataSet ds = ShopSheetServ.GetEnquiryTemplate(flowId, out maxFlowId);
            if (ds != null && ds.Tables != null)
            {
                // Each row of the first table maps to one EnquiryTemplateEntity.
                DataTable dt = ds.Tables[0];//电子表格
                res.List = XmlSendResult.ToEntityList<EnquiryTemplateEntity>(dt);
                // MaxFlowId is set only when a DataSet came back. For a null DataSet the response
                // keeps its defaults, List included.
                res.MaxFlowId = maxFlowId;
                // Details are attached only when a second table exists. With a single table, every
                // template keeps whatever Details value the entity starts with.
                if (ds.Tables.Count >= 2)//电子表格详情
                {
                    details = XmlSendResult.ToEntityList<EnquiryTemplateEntryEntity>(ds.Tables[1]);//电子表格详情所有数据转换实体
                    foreach (EnquiryTemplateEntity entity in res.List)
                    {
                        // Each template collects the lines whose TemplateId, after
                        // BaseUtil.VarToStr, equals its own converted Id. Example: templates 1 and
                        // 2 with lines tagged 1, 1 and 2 give template 1 two lines and template 2
                        // one. A line matching no template is dropped.
                        entity.Details = details.FindAll(p => BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.TemplateId));
                    }
                }
            }
            return res;
        }

        //28. 移库申请,移库发货,移库收货
        //Shop_PosHelper.ShopSheetServ.GetTransferInternal
        [HttpGet]
        public List<TransferInternalEntity> GetTransferInternalEntity()
        {
            // Both lists start empty, so the action returns an empty list rather than null when
            // the guard below does not pass.
            List<TransferInternalEntity> sheets = new List<TransferInternalEntity>();
            List<TransferInternalEntryEntity> details = new List<TransferInternalEntryEntity>();
            DataSet ds = ShopSheetServ.GetTransferInternal();
            // The guard needs a DataSet with more than two tables and at least one row in each of
            // the first two. If the DataSet is null, has two or fewer tables, or the header or
            // detail table is empty, no sheets are returned at all.
            if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                DataTable dtSheet = ds.Tables[0];//电子表格
                DataTable dtSheetDetail = ds.Tables[1];//电子表格详情
                // Each header row becomes a TransferInternalEntity, and the whole detail table is
                // mapped before grouping.
                sheets = XmlSendResult.ToEntityList<TransferInternalEntity>(dtSheet);
                details = XmlSendResult.ToEntityList<TransferInternalEntryEntity>(dtSheetDetail);//电子表格详情所有数据转换实体
                foreach (TransferInternalEntity entity in sheets)
                {
                    // For every header, FindAll scans all detail rows and keeps those whose
                    // SheetId matches the header's SheetID after VarToStr on both sides, so the
                    // work grows with headers times details. A detail row matching no header is
                    // left out of the response.
                    entity.Details = details.FindAll(p => BaseUtil.VarToStr(entity.SheetID) == BaseUtil.VarToStr(p.SheetId));
                }
            }
            return sheets;
        }

        //29.组成拆分 
        //Shop_PosHelper.ShopSheetServ.GetCombineSplit
        [HttpGet]
        public List<CombineSplitEntity> GetCombineSplitEntity()
        {
            List<CombineSplitEntity> sheets = new List<CombineSplitEntity>();
            List<CombineSplitEntryEntity> details = new List<CombineSplitEntryEntity>();
            // Same flow and guard as GetTransferInternalEntity, using the combine/split header and
            // entry types.
            DataSet ds = ShopSheetServ.GetCombineSplit();
            if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                DataTable dtSheet = ds.Tables[0];//电子表格
                DataTable dtSheetDetail = ds.Tables[1];//电子表格详情
                sheets = XmlSendResult.ToEntityList<CombineSplitEntity>(dtSheet);
                details = XmlSendResult.ToEntityList<CombineSplitEntryEntity>(dtSheetDetail);//电子表格详情所有数据转换实体
                foreach (CombineSplitEntity entity in sheets)
                {
                    entity.Details = details.FindAll(p => BaseUtil.VarToStr(entity.SheetID) == BaseUtil.VarToStr(p.SheetId));
                }
            }
            return sheets;
        }

        //30.配送收货
        //Shop_PosHelper.ShopSheetServ.GetDeliveryReceiving
        [HttpGet]
        public List<DeliveryReceivingEntity> GetDeliveryReceivingEntity()
        {
            List<DeliveryReceivingEntity> sheets = new List<DeliveryReceivingEntity>();
            List<DeliveryReceivingEntryEntity> details = new List<DeliveryReceivingEntryEntity>();
            // Same flow and guard as GetTransferInternalEntity, using the delivery-receiving
            // types.
            DataSet ds = ShopSheetServ.GetDeliveryReceiving();
            if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                DataTable dtSheet = ds.Tables[0];//电子表格
                DataTable dtSheetDetail = ds.Tables[1];//电子表格详情
                sheets = XmlSendResult.ToEntityList<DeliveryReceivingEntity>(dtSheet);
                details = XmlSendResult.ToEntityList<DeliveryReceivingEntryEntity>(dtSheetDetail);//电子表格详情所有数据转换实体
                foreach (DeliveryReceivingEntity entity in sheets)
                {
                    entity.Details = details.FindAll(p => BaseUtil.VarToStr(entity.SheetID) == BaseUtil.VarToStr(p.SheetId));
                }
            }
            return sheets;
        }

        //31.配送退货
        //Shop_PosHelper.ShopSheetServ.GetDeliveryReturning
        [HttpGet]
        public List<DeliveryReturningEntity> GetDeliveryReturningEntity()
        {
            List<DeliveryReturningEntity> sheets = new List<DeliveryReturningEntity>();
            List<DeliveryReturningEntryEntity> details = new List<DeliveryReturningEntryEntity>();
            // Same flow and guard as the other pull endpoints, except for the key used when
            // grouping.
            DataSet ds = ShopSheetServ.GetDeliveryReturning();
            if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                DataTable dtSheet = ds.Tables[0];//电子表格
                DataTable dtSheetDetail = ds.Tables[1];//电子表格详情
                sheets = XmlSendResult.ToEntityList<DeliveryReturningEntity>(dtSheet);
                details = XmlSendResult.ToEntityList<DeliveryReturningEntryEntity>(dtSheetDetail);//电子表格详情所有数据转换实体
                foreach (DeliveryReturningEntity entity in sheets)
                {
                    // Delivery-returning headers are matched on ReSheetID, not SheetID, against
                    // each detail row's SheetId. With headers R1 and R2 and detail rows tagged R1,
                    // R2, R2, header R1 gets one line and R2 gets two.
                    entity.Details = details.FindAll(p => BaseUtil.VarToStr(entity.ReSheetID) == BaseUtil.VarToStr(p.SheetId));
                }
            }
            return sheets;
        }

        //32.询价申请
        // Shop_PosHelper.ShopSheetServ.GetEnquiryRequest
        [HttpGet]
        public List<EnquiryRequestEntity> GetEnquiryRequestEntity()
        {
            List<EnquiryRequestEntity> sheets = new List<EnquiryRequestEntity>();
            List<EnquiryRequestEntryEntity> details = new List<EnquiryRequestEntryEntity>();
            // Same flow and guard as GetTransferInternalEntity, using the enquiry-request types.
            DataSet ds = ShopSheetServ.GetEnquiryRequest();
            if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                DataTable dtSheet = ds.Tables[0];//电子表格
                DataTable dtSheetDetail = ds.Tables[1];//电子表格详情
                sheets = XmlSendResult.ToEntityList<EnquiryRequestEntity>(dtSheet);
                details = XmlSendResult.ToEntityList<EnquiryRequestEntryEntity>(dtSheetDetail);//电子表格详情所有数据转换实体
                foreach (EnquiryRequestEntity entity in sheets)
                {
                    entity.Details = details.FindAll(p => BaseUtil.VarToStr(entity.SheetID) == BaseUtil.VarToStr(p.SheetId));
                }
            }
            return sheets;
        }
        //34.库存调整
        //Shop_PosHelper.ShopSheetServ.GetStockAdjust
        [HttpGet]
        public List<StockAdjustEntity> GetStockAdjustEntity()
        {
            List<StockAdjustEntity> sheets = new List<StockAdjustEntity>();
            List<StockAdjustEntryEntity> details = new List<StockAdjustEntryEntity>();
            // Same flow and guard as GetTransferInternalEntity, using the stock-adjust types.
            DataSet ds = ShopSheetServ.GetStockAdjust();
            if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                DataTable dtSheet = ds.Tables[0];//电子表格
                DataTable dtSheetDetail = ds.Tables[1];//电子表格详情
                sheets = XmlSendResult.ToEntityList<StockAdjustEntity>(dtSheet);
                details = XmlSendResult.ToEntityList<StockAdjustEntryEntity>(dtSheetDetail);//电子表格详情所有数据转换实体
                foreach (StockAdjustEntity entity in sheets)
                {
                    entity.Details = details.FindAll(p => BaseUtil.VarToStr(entity.SheetID) == BaseUtil.VarToStr(p.SheetId));
                }
            }
            return sheets;
        }

        //35.盘点单
        //Shop_PosHelper.ShopSheetServ.GetStocktaking
        [HttpGet]
        public List<StocktakingEntity> GetStocktakingEntity()
        {
            List<StocktakingEntity> sheets = new List<StocktakingEntity>();
            List<StocktakingEntryEntity> details = new List<StocktakingEntryEntity>();
            // Same flow and guard as GetTransferInternalEntity, using the stock-taking types.
            DataSet ds = ShopSheetServ.GetStocktaking();
            if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                DataTable dtSheet = ds.Tables[0];//电子表格
                DataTable dtSheetDetail = ds.Tables[1];//电子表格详情
                sheets = XmlSendResult.ToEntityList<StocktakingEntity>(dtSheet);
                details = XmlSendResult.ToEntityList<StocktakingEntryEntity>(dtSheetDetail);//电子表格详情所有数据转换实体
                foreach (StocktakingEntity entity in sheets)
                {
                    entity.Details = details.FindAll(p => BaseUtil.VarToStr(entity.SheetID) == BaseUtil.VarToStr(p.SheetId));
                }
            }
            return sheets;
        }

        //36.移库收货单
        //Shop_PosHelper.ShopSheetServ.  GetTransferIn
        [HttpGet]
        public List<TransferInEntity> GetTransferInEntity()
        {
            List<TransferInEntity> sheets = new List<TransferInEntity>();
            List<TransferInEntryEntity> details = new List<TransferInEntryEntity>();
            // Same flow and guard as GetTransferInternalEntity, using the transfer-in types.
            DataSet ds = ShopSheetServ.GetTransferIn();
            if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                DataTable dtSheet = ds.Tables[0];//电子表格
                DataTable dtSheetDetail = ds.Tables[1];//电子表格详情
                sheets = XmlSendResult.ToEntityList<TransferInEntity>(dtSheet);
                details = XmlSendResult.ToEntityList<TransferInEntryEntity>(dtSheetDetail);//电子表格详情所有数据转换实体
                foreach (TransferInEntity entity in sheets)
                {
                    entity.Details = details.FindAll(p => BaseUtil.VarToStr(entity.SheetID) == BaseUtil.VarToStr(p.SheetId));
                }
            }
            return sheets;
        }
        //37.移库发货单 
        //Shop_PosHelper.ShopSheetServ.  GetTransferOut
        [HttpGet]
        public List<TransferOutEntity> GetTransferOutEntity()
        {
            List<TransferOutEntity> sheets = new List<TransferOutEntity>();
            List<TransferOutEntryEntity> details = new List<TransferOutEntryEntity>();
            // Same flow and guard as GetTransferInternalEntity, using the transfer-out types.
            DataSet ds = ShopSheetServ.GetTransferOut();
            if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                DataTable dtSheet = ds.Tables[0];//电子表格
                DataTable dtSheetDetail = ds.Tables[1];//电子表格详情
                sheets = XmlSendResult.ToEntityList<TransferOutEntity>(dtSheet);
                details = XmlSendResult.ToEntityList<TransferOutEntryEntity>(dtSheetDetail);//电子表格详情所有数据转换实体
                foreach (TransferOutEntity entity in sheets)
                {
                    entity.Details = details.FindAll(p => BaseUtil.VarToStr(entity.SheetID) == BaseUtil.VarToStr(p.SheetId));
                }
            }
            return sheets;
        }

        //38.储值充值单
        //Shop_PosHelper.ShopSheetServ. GetStorePay 
        [HttpGet]
        public List<StorePayEntity> GetStorePayEntity()
        {
            List<StorePayEntity> sheets = new List<StorePayEntity>();
            List<StorePayEntryEntity> details = new List<StorePayEntryEntity>();
            // Same flow and guard as GetTransferInternalEntity, using the stored-value top-up
            // types.
            DataSet ds = ShopSheetServ.GetStorePay();
            if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
            {
                DataTable dtSheet = ds.Tables[0];//电子表格
                DataTable dtSheetDetail = ds.Tables[1];//电子表格详情
                sheets = XmlSendResult.ToEntityList<StorePayEntity>(dtSheet);
                details = XmlSendResult.ToEntityList<StorePayEntryEntity>(dtSheetDetail);//电子表格详情所有数据转换实体
                foreach (StorePayEntity entity in sheets)
                {
                    entity.Details = details.FindAll(p => BaseUtil.VarToStr(entity.SheetID) == BaseUtil.VarToStr(p.SheetId));
                }
            }
            return sheets;
        }

        //39.前台下载重置传输标记
        //Shop_PosHelper.ShopSheetServ. ResetTransFlag
        [HttpGet]
        public bool ResetTransFlag(string sheetId, string tableName)
        {
            // The service's outcome is not inspected. The action answers true once the call
            // returns without throwing, and a failure reaches the client as an exception, not as
            // false.
            ShopSheetServ.ResetTransFlag(sheetId, tableName);
            return true;
        }
        //39.5.重置传输日期
        //Shop_PosHelper.ShopSheetServ. ResetTransDate
        [HttpGet]
        public bool ResetTransDate(string sheetId, string tableName, string key)
        {
            // Works like ResetTransFlag, with an extra key forwarded. It answers true whenever the
            // call completes without an exception.
            ShopSheetServ.ResetTransDate(sheetId, tableName, key);
            return true;
        }

        //40.取得单据类型列表
        //Shop_PosHelper.ShopSheetServ.  GetSheet 
        [HttpGet]
        public List<SheetEntity> GetSheetEntity(string sheetType, string operDate)
        {
            List<SheetEntity> sheets = new List<SheetEntity>();
            DataSet ds = ShopSheetServ.GetSheet(sheetType, operDate);
            // Only the first table is used. Sheets become entities when it has rows; otherwise the
            // empty list created above is returned.
            if (ds != null && ds.Tables != null && ds.Tables[0].Rows.Count > 0)
            {
                sheets = XmlSendResult.ToEntityList<SheetEntity>(ds.Tables[0]);
            }
            return sheets;
        }

        /// <summary>
        /// 询价申请新增确认审批
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool SaveAndApproveEnquiryRequest(SaveAndApproveEnquiryReqRequest req)
        {
            try
            {
                // The enquiry request goes to the service in one call, together with its item
                // quantities, payment list and EvtatixInfo.
                return BaseInfoServ.SaveAndApproveEnquiryRequest(req.EnquiryRequest, req.ItemAndItemQty, req.ListPay, req.EvtatixInfo);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 供应商配送退货
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public SaveAndApproveSupplierDeliveryReturningResponse SaveAndApproveSupplierDeliveryReturning(SaveAndApproveSupplierDeliveryReturningRequest req)
        {
            try
            {
                // Reulst is the name the response property is declared with.
                SaveAndApproveSupplierDeliveryReturningResponse resp = new SaveAndApproveSupplierDeliveryReturningResponse();
                string itemIds = string.Empty;
                // The service's bool goes to Reulst. The item-id string it writes through out is
                // copied to ItemIds on the next line.
                resp.Reulst = BaseInfoServ.SaveAndApproveSupplierDeliveryReturning(req.Returning, req.SheetDetailList, out itemIds);
                resp.ItemIds = itemIds;
                return resp;
            }
            catch (Exception err)
            {
                throw err;
            }
        }
       

        #endregion

        #region 联盟店管理
        /// <summary>
        /// 加盟店已支付的未被配送退货核销金额
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="DCBranchId"></param>
        /// <returns></returns>
        [HttpGet]
        public double GetSumAliedShopAdvReceiptAmt(string BranchId, string DCBranchId)
        {
            // Both branch ids come from the query string and are passed through; the amount is
            // returned as a double.
            return BaseInfoServ.GetSumAliedShopAdvReceiptAmt(BranchId, DCBranchId);
        }
        #endregion

        /// <summary>
        /// 是否已确认配送收货
        /// </summary>
        /// <param name="deliveryId"></param>
        /// <returns></returns>
        [HttpGet]
        public bool ExistsApproveReceiving(string deliveryId)
        {
            // Passes the delivery id through and returns the service's yes/no answer.
            return BaseInfoServ.ExistsApproveReceiving(deliveryId);
        }

        #region 无单达到明细
        /// <summary>
        /// 无单达到明细
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public string InsertNonBusinessFlowEntity(InsertNonBusinessFlowEntityRequest req)
        {
            // The list is taken from the request and passed whole. The string the service returns
            // becomes the response body.
            var list = req.List;
            return ShopSheetServ.InsertNonBusinessFlowEntity(list);
        }



        #endregion





       
        #endregion
    }
}
