/*
 * Wraps the server's /posapi/Item endpoints as blocking calls, each of which reads
 * ClientGlobal.BaseAddress, builds a URL, gets the response text through CybeLix.HttpUtility and
 * unwraps an ApiResponse envelope. The GET methods first join their query parameters into a
 * name=value string, pass it to SignHelper.Sign and append the result as sign. The three POST
 * methods instead serialize a request object to JSON and send it as the body, with nothing signed.
 * Every method throws an Exception carrying the envelope's Message when Code is not 10, and
 * otherwise returns Data unchanged. Apart from the base address, which is read fresh on each call,
 * these methods use no shared state and need no call order among themselves.
 */
using System;
using System.Data;
using Newtonsoft.Json;
using ElleRio.Api;
using ElleRio.BaseInfo;
using ElleRio.Sheet;

namespace CybeLix.Client
{
    public partial class ClientApi
    {

        #region 初始化资料

        //获取商品条码单位分店信息
        public SyncListResponse<ItemBarcodeUnitBranchEntity> GetItemBarcodeUnitBranchEntityList(int flowId, string key, string branchId)
        {
            // The signed text and the query hold the same three pairs with the same names in the
            // same order; only the query adds sign at the end. For flowId 5, key "k" and branchId
            // "B1", Sign receives "flowId=5&key=k&branchId=B1", and the request ends with
            // "?flowId=5&key=k&branchId=B1&sign=" followed by Sign's result. If a name, order or
            // value format is changed in one of the two strings, the change must be made in the
            // other as well, or they stop matching.
            string baseAddress = ClientGlobal.BaseAddress;
            // The first format slot takes an empty argument, so the signed text begins directly
            // with the flowId pair.
            string signStr = string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId);
            string sign = SignHelper.Sign(signStr);
            // flowId, key and branchId go into the URL without escaping, so each value reaches the
            // server exactly as written, and the same text is the one that was signed.
            string requestStr = string.Format("{0}/posapi/Item/GetItemBarcodeUnitBranchEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);
            // No try/catch surrounds the request, so any exception from the HTTP helper passes
            // straight to the caller before any parsing takes place.
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            // With FloatParseHandling.Decimal, a JSON number with a fraction is read as decimal
            // wherever the target gives no numeric type, such as object-typed members. Members
            // declared as double or decimal still receive their declared type.
            ApiResponse<SyncListResponse<ItemBarcodeUnitBranchEntity>> resultdto = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ItemBarcodeUnitBranchEntity>>>(responseStr, setting);
            // Any Code other than 10 throws a plain Exception whose text is the server's Message,
            // and Data is not read in that case. A body that deserializes to null, such as an
            // empty one, fails on this line with a NullReferenceException before the check runs.
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            // Data is returned as it was deserialized, with no check, so it can be null when the
            // envelope carries none.
            return resultdto.Data;
        }

        /// <summary>
        /// Follows the same flow as the call above, against GetItemBrandEntityList. The list comes
        /// back as SyncListResponse&lt;ItemBrandEntity&gt;, and a failing Code throws the same way.
        /// </summary>
        public SyncListResponse<ItemBrandEntity> GetItemBrandEntityList(int flowId, string key, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetItemBrandEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ItemBrandEntity>> resultdto = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ItemBrandEntity>>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// Gets SyncListResponse&lt;ItemSupEntity&gt; from GetItemSupEntityList. It signs and sends
        /// flowId, key and branchId in that order, with the same decimal handling and Code check as
        /// the other list calls.
        /// </summary>
        public SyncListResponse<ItemSupEntity> GetItemSupEntityList(int flowId, string key, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetItemSupEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ItemSupEntity>> resultdto = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ItemSupEntity>>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// Even though it returns customers, this call goes to the Item controller path. Its
        /// signing and query layout follow the flowId, key, branchId pattern without change.
        /// </summary>
        public SyncListResponse<CustomerEntity> GetCustomerEntityList(int flowId, string key, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetCustomerEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<CustomerEntity>> resultdto = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<CustomerEntity>>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// Suppliers also come from the Item controller path. The sign and the query are built the
        /// same way as in the other three-parameter list calls, so all of them change together if
        /// that layout changes.
        /// </summary>
        public SyncListResponse<SupplierEntity> GetSupplierEntityList(int flowId, string key, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetSupplierEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<SupplierEntity>> resultdto = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<SupplierEntity>>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        //获取商品分类信息
        public SyncListResponse<ItemClsEntity> GetItemClsEntityList(int flowId, string key, string branchId)
        {
            // Item classes arrive as SyncListResponse<ItemClsEntity>. This call does not turn the
            // list into a tree or filter it in any way. GetItemClsFromMssql further down fetches
            // class data as a DataTable instead.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetItemClsEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ItemClsEntity>> resultdto = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ItemClsEntity>>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        //获取商品所有图片
        public SyncListResponse<ItemPicEntity> GetItemPicEntityList(int flowId, string key, string branchId)
        {
            // Sends the same three signed parameters to GetItemPicEntityList and returns the
            // picture list as the server sent it. The 30000 argument is the same as in every other
            // call here.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetItemPicEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ItemPicEntity>> resultdto = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ItemPicEntity>>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// 获取商品单位信息
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public SyncListResponse<UnitEntity> GetUnitEntityList(int flowId, string key, string branchId)
        {
            // Units are fetched with the three-parameter signed GET. A non-10 Code throws before
            // Data is touched, so the caller never receives a partial list from a failed call.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetUnitEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<UnitEntity>> resultdto = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<UnitEntity>>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// 获取门店及配送库存
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public GetPosBranchAndDeliveryStockResponse GetPosBranchAndDeliveryStock(string ItemId, string BranchId)
        {
            // Signs with the capitalised names ItemId and BranchId and sends them with the same
            // capitals. For ItemId "A1" and BranchId "01", the signed text is
            // "ItemId=A1&BranchId=01". The case must be the same in both strings. The result is a
            // single GetPosBranchAndDeliveryStockResponse, not a list.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}ItemId={1}&BranchId={2}", "", ItemId, BranchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetPosBranchAndDeliveryStock?ItemId={1}&BranchId={2}&sign={3}", baseAddress, ItemId, BranchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<GetPosBranchAndDeliveryStockResponse> resultdto = JsonConvert.DeserializeObject<ApiResponse<GetPosBranchAndDeliveryStockResponse>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// 获取DoubleScreenFile接口
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public double GetDoubleScreenFile(string ItemId, string BranchId)
        {
            // Signs ItemId and BranchId in the same way as GetPosBranchAndDeliveryStock. The
            // reply's Data is read straight into a double.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}ItemId={1}&BranchId={2}", "", ItemId, BranchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetDoubleScreenFile?ItemId={1}&BranchId={2}&sign={3}", baseAddress, ItemId, BranchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            // Data has the declared type double, so the decimal float setting does not change its
            // type. An envelope that leaves Data out yields 0, which cannot be told apart from a
            // real 0.
            ApiResponse<double> resultdto = JsonConvert.DeserializeObject<ApiResponse<double>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// Signs only flowId and key, with no branch, so the sign text for flowId 5 and key "k" is
        /// "flowId=5&amp;key=k".
        /// </summary>
        public DataTable GetItemClsFromMssql(int flowId, string key)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}", "", flowId, key);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetItemClsFromMssql?flowId={1}&key={2}&sign={3}", baseAddress, flowId, key, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            // Json.NET's DataTable converter takes each column's type from the first row's values.
            // Whole numbers become long, and with the decimal setting, numbers with a fraction
            // become decimal rather than double.
            ApiResponse<DataTable> resultdto = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// Returns item rows as a DataTable filtered by the given whereOfItemClsId text and branch.
        /// </summary>
        public DataTable GetItemPluFromMssqlNoAvailPromotionPrice(int flowId, string key, string whereOfItemClsId, string branchId)
        {

            string baseAddress = ClientGlobal.BaseAddress;
            // whereOfItemClsId is signed as given and escaped in the query, so a clause holding '%',
            // '+' or '#' reaches the server as the same text that was signed.
            string signStr = string.Format("{0}flowId={1}&key={2}&whereOfItemClsId={3}&branchId={4}", "", flowId, key, whereOfItemClsId, branchId);
            string sign = SignHelper.Sign(signStr);
            // A null whereOfItemClsId is sent as an empty value here. string.Format also renders
            // the null as empty text in the signed string, so the signed string and the query
            // still agree.
            string requestStr = string.Format("{0}/posapi/Item/GetItemPluFromMssqlNoAvailPromotionPrice?flowId={1}&key={2}&whereOfItemClsId={3}&branchId={4}&sign={5}", baseAddress, flowId, key, Uri.EscapeDataString(whereOfItemClsId ?? ""), branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            // The table's column set and types come from whatever the server returns, so callers
            // reading columns by name depend on the server's output and not on a fixed schema
            // here.
            ApiResponse<DataTable> resultdto = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// Uses the same parameters, signing order and escaping as
        /// GetItemPluFromMssqlNoAvailPromotionPrice, and differs only in the endpoint path. When
        /// one request layout changes, the other must be checked for the same change.
        /// </summary>
        public DataTable GetItemPluFromMssql(int flowId, string key, string whereOfItemClsId, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&whereOfItemClsId={3}&branchId={4}", "", flowId, key, whereOfItemClsId, branchId);
            string sign = SignHelper.Sign(signStr);
            // Only whereOfItemClsId goes through Uri.EscapeDataString, with null turned into an
            // empty value. The remaining values are placed as given.
            string requestStr = string.Format("{0}/posapi/Item/GetItemPluFromMssql?flowId={1}&key={2}&whereOfItemClsId={3}&branchId={4}&sign={5}", baseAddress, flowId, key, Uri.EscapeDataString(whereOfItemClsId ?? ""), branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<DataTable> resultdto = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// Signs flowId and key only, as GetItemClsFromMssql does, and returns the server's table
        /// without change.
        /// </summary>
        public DataTable GetBranchOfItemFromMssql(int flowId, string key)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}", "", flowId, key);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetBranchOfItemFromMssql?flowId={1}&key={2}&sign={3}", baseAddress, flowId, key, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<DataTable> resultdto = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// Signs five pairs in the order flowId, key, barcode, whereOfItemClsId, branchId. The
        /// query must keep that same order.
        /// </summary>
        public DataTable GetItemPluFromMssqlNoAvailPromotionPriceByBarcode(int flowId, string key, string barcode, string whereOfItemClsId, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&barcode={3}&whereOfItemClsId={4}&branchId={5}", "", flowId, key, barcode, whereOfItemClsId, branchId);
            string sign = SignHelper.Sign(signStr);
            // whereOfItemClsId is escaped and null becomes an empty value. barcode, like flowId,
            // key and branchId, goes into the URL as given.
            string requestStr = string.Format("{0}/posapi/Item/GetItemPluFromMssqlNoAvailPromotionPriceByBarcode?flowId={1}&key={2}&barcode={3}&whereOfItemClsId={4}&branchId={5}&sign={6}", baseAddress, flowId, key, barcode, Uri.EscapeDataString(whereOfItemClsId ?? ""), branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<DataTable> resultdto = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// Mirrors the NoAvailPromotionPrice barcode call above, with the same five signed pairs
        /// and the same escaping, against GetItemPluFromMssqlByBarcode.
        /// </summary>
        public DataTable GetItemPluFromMssqlByBarcode(int flowId, string key, string barcode, string whereOfItemClsId, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&barcode={3}&whereOfItemClsId={4}&branchId={5}", "", flowId, key, barcode, whereOfItemClsId, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetItemPluFromMssqlByBarcode?flowId={1}&key={2}&barcode={3}&whereOfItemClsId={4}&branchId={5}&sign={6}", baseAddress, flowId, key, barcode, Uri.EscapeDataString(whereOfItemClsId ?? ""), branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<DataTable> resultdto = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        //IsExistsItem
        public DataTable IsExistsItem(int flowId, string key, string itemId)
        {
            // The answer comes back as a DataTable, not a bool. This method returns the table
            // unchanged and checks no row count or value itself.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&itemId={3}", "", flowId, key, itemId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/IsExistsItem?flowId={1}&key={2}&itemId={3}&sign={4}", baseAddress, flowId, key, itemId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<DataTable> resultdto = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        //获取递增的商品编号
        public string GetIncrementItemId(GetIncrementItemIdRequest request)
        {
            // Unlike the GET calls, nothing is signed or added to the query here. The whole
            // request object is serialized with default Json.NET settings and posted as the body.
            string baseAddress = ClientGlobal.BaseAddress;
            string requestUrl = baseAddress + "/posapi/Item/GetIncrementItemId";

            string requestJson = JsonConvert.SerializeObject(request);
            string responseStr = CybeLix.HttpUtility.Post(requestUrl, requestJson, 30000);
            // This parse uses default settings with no decimal float handling. Data is declared as
            // string, so the number handling would not change its type.
            ApiResponse<string> resultdto = JsonConvert.DeserializeObject<ApiResponse<string>>(responseStr);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

         //获取商品库存
        public double GetItemStock(string ItemId, string branchId)
        {
            // The parameter names mix case, with ItemId capitalised and branchId starting
            // lower-case. For "A1" and "01", the signed text is "ItemId=A1&branchId=01". The query
            // must use exactly the same spelling.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}ItemId={1}&branchId={2}", "", ItemId, branchId);
            string sign = SignHelper.Sign(signStr);
            // The path and the query template are joined with + before formatting, which gives one
            // template with the same slots as the other calls.
            string requestStr = string.Format("{0}/posapi/Item/GetItemStock" + "?ItemId={1}&branchId={2}&sign={3}", baseAddress, ItemId, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            // Data has the declared type double, so a missing Data gives 0, and the decimal
            // setting does not change the returned type.
            ApiResponse<double> resultdto = JsonConvert.DeserializeObject<ApiResponse<double>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }
        /// <summary>
        /// Has the same shape as GetItemStock, with the mixed-case ItemId and branchId pair signed
        /// and sent in the same order. It calls GetItemBranchCostPrice and returns its double Data.
        /// </summary>
        public double GetItemBranchCostPrice(string ItemId, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}ItemId={1}&branchId={2}", "", ItemId, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetItemBranchCostPrice" + "?ItemId={1}&branchId={2}&sign={3}", baseAddress, ItemId, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<double> resultdto = JsonConvert.DeserializeObject<ApiResponse<double>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// Posts the request object as JSON with no sign. The server's verdict comes back in a
        /// MsgBoolResponse and not as an exception. Only a Code other than 10 throws here.
        /// </summary>
        public MsgBoolResponse ValiteItemMaxEnquiryQty(ValiteItemMaxEnquiryQtyRequest request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string requestUrl = baseAddress + "/posapi/Item/ValiteItemMaxEnquiryQty";

            string requestJson = JsonConvert.SerializeObject(request);
            string responseStr = CybeLix.HttpUtility.Post(requestUrl, requestJson, 30000);
            // The default settings are used when parsing. A false result inside MsgBoolResponse
            // returns normally, so callers have to look at the response themselves.
            ApiResponse<MsgBoolResponse> resultdto = JsonConvert.DeserializeObject<ApiResponse<MsgBoolResponse>>(responseStr);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// Takes the same ValiteItemMaxEnquiryQtyRequest type as ValiteItemMaxEnquiryQty and posts
        /// it in the same way, but to the ValiteOverMaxEnquiryQty endpoint, so one request object
        /// can be sent to either call.
        /// </summary>
        public MsgBoolResponse ValiteOverMaxEnquiryQty(ValiteItemMaxEnquiryQtyRequest request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string requestUrl = baseAddress + "/posapi/Item/ValiteOverMaxEnquiryQty";

            string requestJson = JsonConvert.SerializeObject(request);
            string responseStr = CybeLix.HttpUtility.Post(requestUrl, requestJson, 30000);
            ApiResponse<MsgBoolResponse> resultdto = JsonConvert.DeserializeObject<ApiResponse<MsgBoolResponse>>(responseStr);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// 获取商品拆拼规则信息
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public SyncListResponse<BulkItemEntryEntity> GetBulkItemEntryEntityList(int flowId, string key, string branchId)
        {
            // The list of BulkItemEntryEntity records is fetched with the standard three-parameter
            // signed GET and returned unchanged.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetBulkItemEntryEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<BulkItemEntryEntity>> resultdto = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<BulkItemEntryEntity>>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        //获取组合商品组成明细
        public SyncListResponse<ItemCombineEntity> GetItemCombineEntity(int flowId, string key, string branchId)
        {
            // Returns ItemCombineEntity records from GetItemCombineEntity. This is a different
            // endpoint and element type from GetComboItemEntity below, although both carry the
            // same preceding comment.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetItemCombineEntity?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ItemCombineEntity>> resultdto = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ItemCombineEntity>>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// 获取商品包装规格
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public SyncListResponse<ItemTareEntity> GetItemTareEntityList(int flowId, string key, string branchId)
        {
            // The method name ends in List, but the endpoint it calls is GetItemTareEntity. To
            // match this call with the server side, go by the path and not by the method name.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetItemTareEntity?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ItemTareEntity>> resultdto = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ItemTareEntity>>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        //获取组合商品组成明细
        public SyncListResponse<ComboItemEntity> GetComboItemEntity(int flowId, string key, string branchId)
        {
            // Calls GetComboItemEntity and returns ComboItemEntity records. The signing and the
            // Code check are the same as in the other list calls.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetComboItemEntity?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            //这样设置在客户端接受的时候将不会报错
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ComboItemEntity>> resultdto = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ComboItemEntity>>>(responseStr, setting);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }
        /// <summary>
        /// 校验条码是否是灵值条码
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public MsgBoolResponse ConvertGradeItemBarcode(string barcode)
        {
            // Signs a single pair. For barcode "690123", Sign receives "barcode=690123". The
            // barcode goes into the URL as given.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}barcode={1}", "", barcode);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/ConvertGradeItemBarcode?barcode={1}&sign={2}", baseAddress, barcode, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            // This parse uses default Json.NET settings, without the decimal float handling that
            // the list calls set.
            ApiResponse<MsgBoolResponse> resultdto = JsonConvert.DeserializeObject<ApiResponse<MsgBoolResponse>>(responseStr);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        /// <summary>
        /// 转换条码
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public MsgBoolResponse ConvertBarcodeWhenValuationFlagChanged(string barcode)
        {
            // Has the same layout as ConvertGradeItemBarcode, with one signed barcode pair and
            // default parsing, against a different endpoint. Its result also comes back as a
            // MsgBoolResponse.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}barcode={1}", "", barcode);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/ConvertBarcodeWhenValuationFlagChanged?barcode={1}&sign={2}", baseAddress, barcode, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            ApiResponse<MsgBoolResponse> resultdto = JsonConvert.DeserializeObject<ApiResponse<MsgBoolResponse>>(responseStr);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        //GetNewItemApplyEntity
        public NewItemApplyEntity GetNewItemApplyEntity(string flowId)
        {
            // Here flowId is a string and not an int as in the list calls. It is signed and placed
            // in the URL as given, with no escaping.
            string baseAddress = ClientGlobal.BaseAddress;
            string signStr = string.Format("{0}flowId={1}", "", flowId);
            string sign = SignHelper.Sign(signStr);
            string requestStr = string.Format("{0}/posapi/Item/GetNewItemApplyEntity?flowId={1}&sign={2}", baseAddress, flowId, sign);
            string responseStr = CybeLix.HttpUtility.Get(requestStr, 30000);
            // The envelope is parsed with default settings, and the NewItemApplyEntity in Data is
            // returned as is after the Code check.
            ApiResponse<NewItemApplyEntity> resultdto = JsonConvert.DeserializeObject<ApiResponse<NewItemApplyEntity>>(responseStr);
            if (resultdto.Code != 10)
            {
                throw new Exception(resultdto.Message);
            }
            return resultdto.Data;
        }

        #endregion


    }
}
