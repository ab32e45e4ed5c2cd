/*
 * Client-side calls to the server's /posapi/Sheet endpoints for store documents: saving and
 * approving sheets, price and status lookups, table queries and the bulk sync lists. Each method
 * takes one of two shapes. Send-style methods serialize a request object to JSON and POST it.
 * Query-style methods put their arguments into a query string, append a sign produced by
 * SignHelper from that same query text, and GET it. Every reply is read as an ApiResponse of the
 * method's return type: a Code other than ApiCode.成功 becomes an Exception carrying the server's
 * Message, and otherwise Data is returned as is. The methods keep no state of their own beyond
 * reading ClientGlobal.BaseAddress on each call, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ElleRio;
using ElleRio.Api;
using ElleRio.Sheet;
using ElleRio.Result;
using Newtonsoft.Json;

namespace CybeLix.Client
{
    public partial class ClientApi
    {
        #region -- 物料清单 相关方法 --
        /// <summary>
        /// 获取要货需求单记录列表
        /// </summary>
        /// <param name="request">参数列表</param>
        /// <returns>查询结果</returns>
        public bool GetEnquiryRequestRecord(Dictionary<string, string> request)
        {
            // The base address is read again on every call, so a change to
            // ClientGlobal.BaseAddress applies from the next request. The path is appended
            // directly, so a base ending in a slash would produce a doubled slash before posapi.
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/GetEnquiryRequestRecord";

            // The dictionary is sent as a flat JSON object. For example, a dictionary holding
            // branchId "01" posts {"branchId":"01"}. Keys go out unchanged as property names, so
            // they must match the names the server reads exactly.
            string postData = JsonConvert.SerializeObject(request);
            // The POST body carries no sign field, unlike the query-style methods further down.
            // HttpUtility.Post receives the same 30000 argument as every other request here.
            string result = HttpUtility.Post(url, postData, 30000);
            // Only Code, Message and Data of the reply are used. If the body is empty,
            // DeserializeObject returns null, and the Code check on the next line then throws a
            // NullReferenceException instead of an Exception with a server message.
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            // Any non-success code becomes a plain System.Exception, not only one particular error
            // code. Callers therefore cannot tell failure kinds apart by exception type and have
            // to read Message.
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Reached only on success. Data is the server's bool answer, and false is a normal
            // result here, not an error.
            return response.Data;
        }
        #endregion

        #region -- 物料清单 相关方法 --
        /// <summary>
        /// 总仓要货单验证
        /// </summary>
        /// <param name="request">参数列表</param>
        /// <returns>验证信息</returns>
        public bool CheckBranchItemIdByZC(Dictionary<string, string> request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/CheckBranchItemIdByZC";

            // Same POST shape as GetEnquiryRequestRecord. Each key appears once in the JSON
            // because a Dictionary rejects a duplicate key when it is added.
            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // A false Data means the server's check did not pass while the call itself succeeded.
            // A failed call throws in the branch above and never reaches this return.
            return response.Data;
        }
        #endregion

        #region -- 价格调整单 相关方法 --
        /// <summary>
        /// 保存并审核价格调整单
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>是否成功</returns>
        public bool SaveAndApprovePriceAdjust(SaveAndApprovePriceAdjustRequest request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/SaveAndApprovePriceAdjust";

            // The typed request is serialized with Json.NET defaults: property names go out as
            // declared and null properties are written as null, unless attributes on the request
            // type say otherwise.
            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // True or false comes only from Data. Whether the sheet was saved and approved is
            // decided on the server, and this method adds no check of its own.
            return response.Data;
        }
        #endregion

        #region -- 结算单 相关方法 --
        /// <summary>
        /// 添加客户结算
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>是否成功</returns>
        public bool InsertCustSettle(InsertCustSettleRequest request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/InsertCustSettle";

            // The settlement request goes out in one POST. Nothing here retries, so an exception
            // from HttpUtility.Post reaches the caller unchanged.
            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Returned only after the Code check passes.
            return response.Data;
        }
        #endregion

        #region -- 零售单 相关方法 --
        /// <summary>
        /// 保存并审核零售单
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>返回值类型</returns>
        public SaveAndApproveSalesTicketResponse SaveAndApproveSalesTicket(SaveAndApproveSalesTicketRequest request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/SaveAndApproveSalesTicket";

            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            // Data is deserialized straight into SaveAndApproveSalesTicketResponse. A success
            // reply that omits Data yields that type's default value (null for a class), which the
            // caller receives as the return value.
            ApiResponse<SaveAndApproveSalesTicketResponse> response = JsonConvert.DeserializeObject<ApiResponse<SaveAndApproveSalesTicketResponse>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // The response object is passed back as built by Json.NET; no field of it is read or
            // checked here.
            return response.Data;
        }
        #endregion

        #region -- 调拨单 相关方法 -- 
        /// <summary>
        /// 获取批次单中的商品列表信息
        /// </summary>
        /// <param name="sheetId">调入调出单号</param>
        /// <returns>单据商品码列表</returns>     
        public List<string> GetBatchListItemId(string sheetId)
        {
            string server = ClientGlobal.BaseAddress;
            // The sheet id goes into the query text exactly as given, with no URL encoding. The
            // sign is produced from this same param string, so the signed text and the sent query
            // fields match character for character. For example, sheetId A1 gives a request to
            // .../GetBatchListItemId?sheetId=A1&sign=... with the sign value last.
            string param = "sheetId=" + sheetId;
            // The sign input is built by string.Format with param in the second placeholder. The
            // resulting sign is added as the final query field, after the fields it was computed
            // from.
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetBatchListItemId?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);

            // With a List<string> target, the element type is fixed. This float setting only
            // matters where Json.NET reads a number without a declared type.
            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            ApiResponse<List<string>> response = JsonConvert.DeserializeObject<ApiResponse<List<string>>>(result, entity);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Data may be null if the server omits it on success, so callers that iterate the list
            // need to handle that.
            return response.Data;
        }

        /// <summary>
        /// 验证批次单是否有效
        /// </summary>
        /// <param name="batchId">批次单号</param>
        /// <returns>true:有效;false:无效</returns>     
        public bool IsEffectiveBatch(string batchId)
        {
            string server = ClientGlobal.BaseAddress;
            // batchId is appended unencoded, like sheetId above. An id containing & or = would
            // therefore be read as extra query fields, so ids must be free of those characters.
            string param = "batchId=" + batchId;
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/IsEffectiveBatch?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);

            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result, entity);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // True marks the batch as valid according to the server. A failed call does not return
            // false here; it throws instead.
            return response.Data;
        }

        #endregion

        #region -- 报损调整单 相关方法 --
        /// <summary>
        /// 保存并审核报损调整单
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>是否成功</returns>
        public bool SaveAndApproveStockAdjust(SaveAndApproveStockAdjustRequest request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/SaveAndApproveStockAdjust";

            // Same POST shape as the other save-and-approve methods; the whole stock adjust
            // request is serialized in one piece.
            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Returns the server's bool only after the Code check passes.
            return response.Data;
        }
        #endregion

        #region -- 采购单/配送单/批次单 获取商品价格 相关方法 --
        /// <summary>
        /// 获取供应商采购单价
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <param name="supplierId">供应商ID</param>
        /// <param name="branchId">门店Id</param>
        /// <param name="itemId">商品码</param>
        /// <param name="barCode">条码</param>
        /// <returns>单价</returns>     
        public double GetItemPurchasePrice(string sheetType, string supplierId, string branchId, string itemId, string barCode)
        {
            string server = ClientGlobal.BaseAddress;
            // Five fields in a fixed order. For sheetType PO, supplierId S1, branchId 01, itemId
            // 100 and barCode 690, the query reads
            // sheetType=PO&supplierId=S1&branchId=01&itemId=100&barCode=690. A null argument
            // concatenates as nothing, so that field is sent with no value after its equals sign.
            string param = "sheetType=" + sheetType + "&supplierId=" + supplierId + "&branchId=" + branchId + "&itemId=" + itemId + "&barCode=" + barCode;
            // The sign is produced from all five fields in this order. Reordering or renaming a
            // field changes the sign input as well as the query.
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetItemPurchasePrice?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);

            // The target here is double, so the price is converted to double whatever this setting
            // says. Decimal precision is not carried through to the return value.
            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            ApiResponse<double> response = JsonConvert.DeserializeObject<ApiResponse<double>>(result, entity);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // A price of 0 is returned as an ordinary value; only a non-success code counts as
            // failure.
            return response.Data;
        }

        /// <summary>
        /// 获取供应商配送单价
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <param name="branchId">门店Id</param>
        /// <param name="dcBranchId">配送中心门店Id</param>
        /// <param name="itemId">商品码</param>
        /// <param name="barCode">条码</param>
        /// <returns>单价</returns>     
        public double GetItemDeliveryPrice(string sheetType, string branchId, string dcBranchId, string itemId, string barCode)
        {
            string server = ClientGlobal.BaseAddress;
            // Same shape as the purchase price query, but dcBranchId takes the third place, right
            // after branchId. The field order differs from GetItemPurchasePrice, where the party
            // id comes second.
            string param = "sheetType=" + sheetType + "&branchId=" + branchId + "&dcBranchId=" + dcBranchId + "&itemId=" + itemId + "&barCode=" + barCode;
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetItemDeliveryPrice?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);

            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // As with the purchase price, the value lands in a double regardless of
            // FloatParseHandling.Decimal.
            ApiResponse<double> response = JsonConvert.DeserializeObject<ApiResponse<double>>(result, entity);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // The delivery price is returned unchanged from Data, with no rounding or range check
            // applied here.
            return response.Data;
        }

        /// <summary>
        /// 获取客户批发单价
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <param name="customerId">客户ID</param>
        /// <param name="branchId">门店Id</param>
        /// <param name="itemId">商品码</param>
        /// <param name="barCode">条码</param>
        /// <returns>单价</returns>     
        public double GetItemSalesPrice(string sheetType, string customerId, string branchId, string itemId, string barCode)
        {
            string server = ClientGlobal.BaseAddress;
            // customerId takes the second place, before branchId, in the same position supplierId
            // has in the purchase price query.
            string param = "sheetType=" + sheetType + "&customerId=" + customerId + "&branchId=" + branchId + "&itemId=" + itemId + "&barCode=" + barCode;
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetItemSalesPrice?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);

            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // Parsed into a double in the same way as the two price queries above.
            ApiResponse<double> response = JsonConvert.DeserializeObject<ApiResponse<double>>(result, entity);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // The wholesale price comes back as sent; 0 is not treated as missing.
            return response.Data;
        }
        #endregion

        #region -- 获取单据状态 相关方法 --
        /// <summary>
        /// 根据传入的水单状态Id获取对应的中文名称
        /// </summary>
        /// <param name="Id">采购单状态Id</param>
        /// <returns>采购单状态</returns>     
        public string GetPurchaseOrderStatus(string Id)
        {
            string server = ClientGlobal.BaseAddress;
            // The field name is Id with a capital I, matching the parameter. The status text comes
            // from the server, not from a local table.
            string param = "Id=" + Id;
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetPurchaseOrderStatus?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);

            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // The Decimal float setting has no bearing on a string target; it is kept only because
            // every query-style call here builds the same settings.
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(result, entity);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Returns whatever text the server sends, or null if Data is absent.
            return response.Data;
        }
        #endregion

        #region -- 供应商送货单 相关方法 --
        /// <summary>
        /// 保存并审核供应商送货单
        /// </summary>
        /// <param name="request">参数</param>
        /// <returns>生成销售流根据返回单号</returns>
        public SaveAndApproveSupplierDeliveryReceivingResponse SaveAndApproveSupplierDeliveryReceiving(SaveAndApproveSupplierDeliveryReceivingRequest request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/SaveAndApproveSupplierDeliveryReceiving";

            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            // The reply's Data becomes a SaveAndApproveSupplierDeliveryReceivingResponse. Its
            // fields are not inspected here and are left to the caller.
            ApiResponse<SaveAndApproveSupplierDeliveryReceivingResponse> response = JsonConvert.DeserializeObject<ApiResponse<SaveAndApproveSupplierDeliveryReceivingResponse>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // On success, the caller receives the response object directly; a missing Data gives
            // its default value.
            return response.Data;
        }
        #endregion

        #region -- 内部调入单 相关方法 --
        /// <summary>
        /// 保存并审核内部调入单
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>是否成功</returns>
        public bool SaveAndApproveTransferIn(SaveAndApproveTransferInternaRequest request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/SaveAndApproveTransferIn";

            // The request type SaveAndApproveTransferInternaRequest is serialized as is; its
            // property names decide the JSON the server sees.
            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // The bool answer is the server's, and false does not raise an exception.
            return response.Data;
        }
        #endregion

        #region -- 内部调出单 相关方法 --
        /// <summary>
        /// 保存并审核内部调出单
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>是否成功</returns>
        public bool SaveAndApproveTransferOut(SaveAndApproveTransferOutRequest request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/SaveAndApproveTransferOut";

            // The transfer-out request goes to its own endpoint. Sending it to the transfer-in
            // path would post the same JSON shape to a different server action.
            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Returned only after the Code check passes.
            return response.Data;
        }
        #endregion

        #region -- 调拨申请单 相关方法 --
        /// <summary>
        /// 保存并审核内部调拨申请单
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>是否成功</returns>
        public bool SaveAndApproveTransferRequest(SaveAndApproveTransferRequestRequest request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/SaveAndApproveTransferRequest";

            // Same POST shape. The request type name SaveAndApproveTransferRequestRequest is used
            // as it stands.
            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // A false result is an answer from the server, not a failed call.
            return response.Data;
        }
        #endregion

        #region -- 获取主菜单相关方法 --
        /// <summary>
        /// 根据条件查询一个时间段内的批次单记录
        /// </summary>
        /// <param name="operId">操作员Id</param>
        /// <param name="beginDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <param name="branchId">门店ID</param>
        /// <param name="sheetType">水牌类型</param>
        /// <returns>批次单记录</returns>
        public DataTable GetBatchListByParam(string operId,string beginDate,string endDate,string branchId,string sheetType)
        {
            string server = ClientGlobal.BaseAddress;
            // The dates are sent as the caller's strings. Their format must already be one the
            // server accepts, since nothing here parses or validates them.
            string param = "operId=" + operId + "&beginDate=" + beginDate + "&endDate=" + endDate + "&branchId=" + branchId + "&sheetType=" + sheetType;
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetBatchListByParam?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);

            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // With a DataTable target, Json.NET takes each column's type from the first row's
            // tokens. This setting therefore makes columns whose first value has a fraction
            // decimal instead of double. An empty JSON array gives a table with no rows and no
            // columns.
            ApiResponse<DataTable> response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, entity);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // The DataTable is returned as built by the converter; no columns are renamed or
            // checked.
            return response.Data;
        }

        /// <summary>
        /// 获取配方单(BOM)
        /// </summary>
        /// <param name="Id">配方单单号</param>
        /// <param name="BranchId">门店ID</param>
        /// <returns>配方单详情</returns>
        public DataTable GetBOM(string Id, string BranchId)
        {
            string server = ClientGlobal.BaseAddress;
            // Both field names start with a capital letter, Id and BranchId, unlike the lower-case
            // branchId used by the other queries.
            string param = "Id=" + Id + "&BranchId=" + BranchId;
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetBOM?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);

            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // BOM rows come back as a DataTable typed in the same way as GetBatchListByParam, with
            // decimal for numbers that have a fraction.
            ApiResponse<DataTable> response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, entity);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 获取客户档案记录列表
        /// </summary>
        /// <param name="operId">操作员Id</param>
        /// <param name="operBranchId">操作员所在门店Id</param>
        /// <param name="branchId">门店ID</param>
        /// <param name="sheetType">客户属性类型</param>
        /// <param name="CustomerId">客户代码</param>
        /// <param name="CustomerName">客户名</param>
        /// <param name="Mobile">手机号</param>
        /// <param name="SuperGrantFlag">2.0单据是否有无限制折扣等特殊权限(0:无;1:有)</param>
        /// <returns>客户档案记录</returns>
        public DataTable GetCustomerListByParam(string operId, string operBranchId, string branchId,string sheetType,string CustomerId,string CustomerName,string Mobile,string SuperGrantFlag)
        {
            string server = ClientGlobal.BaseAddress;
            // Eight fields in declared order. The name and mobile filters go in unencoded, so a
            // customer name with spaces or non-ASCII characters is placed in the URL as raw text,
            // and HttpUtility.Get decides how it is sent.
            string param = "operId=" + operId + "&operBranchId=" + operBranchId + "&branchId=" + branchId + "&sheetType=" + sheetType + "&CustomerId=" + CustomerId + "&CustomerName=" + CustomerName + "&Mobile=" + Mobile + "&SuperGrantFlag=" + SuperGrantFlag;
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetCustomerListByParam?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);

            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // Column types follow the first customer row. A column whose first value is null gets
            // its type from Json.NET's handling of null tokens.
            ApiResponse<DataTable> response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, entity);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Returned after the success check; the caller gets the table with no filtering
            // applied here.
            return response.Data;
        }

        /// <summary>
        /// 获取要货模板目录
        /// </summary>
        /// <param name="TemplateId">模板Id</param>
        /// <param name="TemplateName">模板名称</param>
        /// <returns>要货模板目录</returns>
        public DataTable GetEnquiryTemplate(string TemplateId, string TemplateName)
        {
            string server = ClientGlobal.BaseAddress;
            // Both template filters are appended raw in this order, TemplateId first. Both go into
            // the signed text.
            string param = "TemplateId=" + TemplateId + "&TemplateName=" + TemplateName;
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetEnquiryTemplate?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);

            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // Parsed as a table under the same Decimal float setting as the other query-style
            // table reads.
            ApiResponse<DataTable> response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, entity);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        
        /// <summary>
        /// 获取退货原因
        /// </summary>
        /// <param name="ReasonStr">原因</param>
        /// <returns>退货原因</returns>
        public DataTable GetReturnReason(string ReasonStr)
        {
            string server = ClientGlobal.BaseAddress;
            // The single reason filter is passed unencoded. A reason containing & would be split
            // into a second query field.
            string param = "ReasonStr=" + ReasonStr;
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetReturnReason?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);

            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // Return reasons come back as a DataTable built from the server's rows.
            ApiResponse<DataTable> response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, entity);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
      
        /// <summary>
        /// 代金券查询
        /// </summary>
        /// <param name="request">调用参数</param>
        /// <returns>代金券数据</returns>
        public DataTable GetVoucherListByParam(Dictionary<string, string> request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/GetVoucherListByParam";

            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            // Unlike the GET table queries, no settings with FloatParseHandling.Decimal are passed
            // here. Fractional number columns in this table therefore come back as double, not
            // decimal.
            ApiResponse<DataTable> response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Returned after the Code check. Voucher filters travel in the POST body, so no sign
            // is attached.
            return response.Data;
        }
        #endregion

        #region -- 全盘盘点单 相关方法 --
        /// <summary>
        /// 保存并审核全盘盘点单
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>是否成功</returns>
        public bool SaveAndApproveStockTaking(SaveAndApproveStockTakingRequest request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/SaveAndApproveStockTaking";

            // The full stocktake request is serialized in one body; its size is bounded only by
            // what HttpUtility.Post and the server accept.
            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // The server's bool verdict is returned as is.
            return response.Data;
        }
        #endregion

        #region -- 货架盘点单 相关方法 --
        /// <summary>
        /// 保存并审核货架盘点单
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>是否成功</returns>
        public bool SaveAndApproveBriefStockTaking(SaveAndApproveBriefStockTakingRequest request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/SaveAndApproveBriefStockTaking";

            // Same shape as SaveAndApproveStockTaking, but it targets the shelf stocktake
            // endpoint.
            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // A false Data is passed back without raising an exception.
            return response.Data;
        }
        #endregion
   
        #region -- 清货盘点单 相关方法 --
        /// <summary>
        /// 保存并审核清货盘点单
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>是否成功</returns>
        public bool SaveAndApproveClearOutStockTaking(SaveAndApproveClearOutStockTakingRequest request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/SaveAndApproveClearOutStockTaking";

            // Posts the clear-out stocktake request to its own endpoint, using the same
            // serialization as the other stocktakes.
            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Returned only on a success code.
            return response.Data;
        }
        #endregion

        #region -- 散装商品盘点单 相关方法 --
        /// <summary>
        /// 保存并审核散装商品盘点单
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>是否成功</returns>
        public bool SaveAndApproveBulkItemStocktaking(BulkItemStocktakingEntity request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/SaveAndApproveBulkItemStocktaking";

            // The request is a BulkItemStocktakingEntity rather than a ...Request type. Its
            // serialized properties form the body directly.
            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Returns the server's bool after the success check.
            return response.Data;
        }
        #endregion

        #region -- 产品加工单 相关方法 --
        /// <summary>
        /// 保存并审核加工单
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns>返回结果</returns>
        public string SaveAndApproveProcessing(ProcessingEntity request)
        {
            string server = ClientGlobal.BaseAddress;
            string url = server + "/posapi/Sheet/SaveAndApproveProcessing";

            string postData = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, postData, 30000);
            // Data is read as a string here, not a bool. Whatever text the server sends on
            // success, including null or an empty string, is returned unchanged.
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(result);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Callers receive the server's string result directly; this method does not interpret
            // it.
            return response.Data;
        }
        #endregion

        #region -- 获取产品加工单详情方法 --
        /// <summary>
        /// 获取产品加工单详情(Entry)
        /// </summary>
        /// <param name="Id">产品加工单号</param>
        /// <returns>产品加工单详情</returns>
        public DataTable GetBOMEntry(string Id)
        {
            string server = ClientGlobal.BaseAddress;

            // Id is the only field and goes into both the signed text and the query unencoded.
            string param = "Id=" + Id;
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetBOMEntry?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);

            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // Processing-sheet entries come back as a DataTable whose fractional number columns
            // are decimal under this setting.
            ApiResponse<DataTable> response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, entity);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        #endregion

        #region-- 批量同步相关方法 --
        #region--1 要货模板目录--
        /// <summary>
        /// 要货模板目录
        /// </summary>
        public SyncListResponse<EnquiryTemplateEntity> GetEnquiryTemplateEntity(int flowId, string key, string branchId)
        {
            string server = ClientGlobal.BaseAddress;
            // flowId is an int and is turned into digits, so 42 becomes flowId=42. The key and
            // branchId strings go in raw after it, in that order, and all three are covered by the
            // sign.
            string param = "flowId=" + flowId + "&key=" + key + "&branchId=" + branchId;
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetEnquiryTemplateEntity?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);
            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // The reply is deserialized directly into SyncListResponse of EnquiryTemplateEntity.
            // Nothing here inspects its contents before returning it.
            ApiResponse<SyncListResponse<EnquiryTemplateEntity>> response = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<EnquiryTemplateEntity>>>(result, entity);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        #endregion
        #region --1 内部调入调出单--
        /// <summary>
        /// 根据门店主机Id,水牌id获取内部调入单
        /// </summary>
        public List<TransferInternalEntity> GetTransferInternalEntity()
        {
            string server = ClientGlobal.BaseAddress;
            // This method takes no arguments, so param holds no fields and the query carries only
            // the sign. Which records come back is decided entirely on the server.
            string param = "";
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetTransferInternalEntity?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);
            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // The list of TransferInternalEntity records comes back under the same success check
            // as every other call.
            ApiResponse<List<TransferInternalEntity>> transferIns = JsonConvert.DeserializeObject<ApiResponse<List<TransferInternalEntity>>>(result, entity);
            if (transferIns.Code != (int)ApiCode.成功)
            {
                throw new Exception(transferIns.Message);
            }
            return transferIns.Data;
        }
        #endregion
        #region --2拆分组装单--
        /// <summary>
        /// 根据门店主机Id,水牌id获取拆分组装单
        /// </summary>
        public List<CombineSplitEntity> GetCombineSplitEntity()
        {
            string server = ClientGlobal.BaseAddress;
            // No arguments, like GetTransferInternalEntity; the request differs only in the
            // endpoint path.
            string param = "";
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetCombineSplitEntity?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);
            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // Fractional numbers inside the entities go to whatever types the entity properties
            // declare.
            ApiResponse<List<CombineSplitEntity>> combineSplit = JsonConvert.DeserializeObject<ApiResponse<List<CombineSplitEntity>>>(result, entity);
            if (combineSplit.Code != (int)ApiCode.成功)
            {
                throw new Exception(combineSplit.Message);
            }
            return combineSplit.Data;
        }
        #endregion
        #region --补库单--
        /// <summary>
        /// 根据门店主机Id,水牌id验证并获取补库单
        /// </summary>
        public List<DeliveryReceivingEntity> GetDeliveryReceivingEntity()
        {
            string server = ClientGlobal.BaseAddress;
            // Another argument-free sync call. The sign is still built and sent even though param
            // has no fields.
            string param = "";
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetDeliveryReceivingEntity?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);
            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // A success reply without Data returns null rather than an empty list.
            ApiResponse<List<DeliveryReceivingEntity>> deliveryRec = JsonConvert.DeserializeObject<ApiResponse<List<DeliveryReceivingEntity>>>(result, entity);
            if (deliveryRec.Code != (int)ApiCode.成功)
            {
                throw new Exception(deliveryRec.Message);
            }
            return deliveryRec.Data;
        }
        #endregion
        #region --1 退货单--
        /// <summary>
        /// 根据门店主机Id,水牌id验证并获取退货单
        /// </summary>
        public List<DeliveryReturningEntity> GetDeliveryReturningEntity()
        {
            string server = ClientGlobal.BaseAddress;
            // Same argument-free pattern, aimed at the returning endpoint.
            string param = "";
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetDeliveryReturningEntity?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);
            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // Deserializes into a list of DeliveryReturningEntity; the element type alone decides
            // which JSON properties are kept.
            ApiResponse<List<DeliveryReturningEntity>> deliveryReturning = JsonConvert.DeserializeObject<ApiResponse<List<DeliveryReturningEntity>>>(result, entity);
            if (deliveryReturning.Code != (int)ApiCode.成功)
            {
                throw new Exception(deliveryReturning.Message);
            }
            return deliveryReturning.Data;
        }
        #endregion
        #region --1 要货需求单--
        /// <summary>
        /// 根据门店主机Id,水牌id验证并获取要货需求单
        /// </summary>
        public List<EnquiryRequestEntity> GetEnquiryRequestEntity()
        {
            string server = ClientGlobal.BaseAddress;
            // Argument-free like the other sync calls; the URL path is the only difference.
            string param = "";
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetEnquiryRequestEntity?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);
            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // A non-success Code throws with the server's Message before the list is returned.
            ApiResponse<List<EnquiryRequestEntity>> enquiryRequest = JsonConvert.DeserializeObject<ApiResponse<List<EnquiryRequestEntity>>>(result, entity);
            if (enquiryRequest.Code != (int)ApiCode.成功)
            {
                throw new Exception(enquiryRequest.Message);
            }
            return enquiryRequest.Data;
        }
        #endregion
        #region --1 报损报溢--
        /// <summary>
        /// 根据门店主机Id,水牌id获取报损报溢
        /// </summary>
        public List<StockAdjustEntity> GetStockAdjustEntity()
        {
            string server = ClientGlobal.BaseAddress;
            // No arguments; only the endpoint path and the element type set this call apart.
            string param = "";
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            string url = string.Format("{0}/posapi/Sheet/GetStockAdjustEntity?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);
            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // The local is named transferIns but holds StockAdjustEntity records; only the type
            // argument decides what is read.
            ApiResponse<List<StockAdjustEntity>> transferIns = JsonConvert.DeserializeObject<ApiResponse<List<StockAdjustEntity>>>(result, entity);
            if (transferIns.Code != (int)ApiCode.成功)
            {
                throw new Exception(transferIns.Message);
            }
            return transferIns.Data;
        }
        #endregion
        #region --4 盘点单--
        /// <summary>
        /// 根据门店主机Id,水牌id验证并获取盘点单
        /// </summary>
        public List<StocktakingEntity> GetStocktakingEntity()
        {
            string server = ClientGlobal.BaseAddress;
            string param = "";
            string sign = SignHelper.Sign(string.Format("{0}{1}", "", param));
            // The last sync call follows the same argument-free, signed GET pattern.
            string url = string.Format("{0}/posapi/Sheet/GetStocktakingEntity?{1}&sign={2}", server, param, sign);

            string result = HttpUtility.Get(url, 30000);
            var entity = new JsonSerializerSettings()
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // Stocktaking entities are read with the same settings as the other sync lists.
            ApiResponse<List<StocktakingEntity>> stocktaking = JsonConvert.DeserializeObject<ApiResponse<List<StocktakingEntity>>>(result, entity);
            if (stocktaking.Code != (int)ApiCode.成功)
            {
                throw new Exception(stocktaking.Message);
            }
            // The list is returned only after the success check, and it is null if the server
            // omitted Data.
            return stocktaking.Data;
        }
        #endregion
        #endregion
    }
}
