/*
 * Wraps the server's /posapi/Sheet, /posapi/Supplier and /posapi/Sys endpoints as blocking methods
 * on the partial ClientApi class. Each GET method builds a query string from its arguments, passes
 * the same name=value text to SignHelper.Sign, appends the resulting sign, fetches the body
 * through HttpUtility.Get and deserializes it with decimal float parsing. Each POST method
 * serializes a request object to a JSON body and sends it through HttpUtility.Post, with no sign
 * and with default deserializer settings. Every method then unwraps an ApiResponse envelope: a
 * Code other than ApiCode.成功 becomes a plain Exception carrying the server's Message, and
 * otherwise Data is returned as it is. The methods keep no fields of their own and read
 * ClientGlobal.BaseAddress afresh on every call, so they need no particular call order.
 */
using ElleRio;
using ElleRio.Api;
using ElleRio.Sheet;
using ElleRio.Result;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace CybeLix.Client
{
    public partial class ClientApi
    {
        /// <summary>
        /// Takes no arguments, so the signed text is only the interpolated empty string. The URL
        /// carries nothing but the sign after "?&amp;". The payload is deserialized directly into a
        /// list of TransferInEntity objects.
        /// </summary>
        public List<TransferInEntity> GetTransferInEntity()
        {
            string address = ClientGlobal.BaseAddress;
            // The signed text must list the same query pairs, with the same names, order and
            // values, as the URL built on the next line. A parameter added to one string but not
            // the other would make the sign and the query disagree.
            string sign = SignHelper.Sign($"{""}");
            string url = $"{address}/posapi/Sheet/GetTransferInEntity?&sign={sign}";
            var json = HttpUtility.Get(url);            
            // With FloatParseHandling.Decimal, JSON numbers that have a fraction are read as
            // decimal wherever the target does not fix a numeric type, such as DataTable columns
            // or object-typed members. Strongly typed members still take their declared type.
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            // A body that does not match ApiResponse<List<TransferInEntity>> makes JsonConvert
            // throw here, before the Code check runs.
            var response = JsonConvert.DeserializeObject<ApiResponse<List<TransferInEntity>>>(json, jsonSerializerSettings);
            // Any Code other than ApiCode.成功 ends the call with a plain Exception carrying only
            // the server's Message. Callers therefore cannot tell failure kinds apart by exception
            // type, and Data is ignored on that path.
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Data is returned without a null check, so a successful envelope with no data reaches
            // the caller as null.
            return response.Data;
        }

        /// <summary>
        /// Same flow as GetTransferInEntity, differing only in the endpoint name and the element
        /// type, TransferOutEntity.
        /// </summary>
        public List<TransferOutEntity> GetTransferOutEntity()
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}");
            string url = $"{address}/posapi/Sheet/GetTransferOutEntity?&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<List<TransferOutEntity>>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }


        /// <summary>
        /// Same parameterless GET flow again, this time reading a list of StorePayEntity.
        /// </summary>
        public List<StorePayEntity> GetStorePayEntity()
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}");
            string url = $"{address}/posapi/Sheet/GetStorePayEntity?&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<List<StorePayEntity>>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// The signed text and the query are both "sheetId=…&amp;tableName=…" in that order. For
        /// example, sheetId "A1" and tableName "T" sign "sheetId=A1&amp;tableName=T", and the URL
        /// ends "?sheetId=A1&amp;tableName=T&amp;sign=…". The values are inserted exactly as
        /// passed, with no escaping in this method.
        /// </summary>
        public bool ResetTransFlag(string sheetId, string tableName)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}sheetId={sheetId}&tableName={tableName}");
            string url = $"{address}/posapi/Sheet/ResetTransFlag?sheetId={sheetId}&tableName={tableName}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            // The target is bool, so the decimal setting has no effect on this result. It is kept
            // only because every GET method here shares the same deserialization block.
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Extends the ResetTransFlag request with key as a third pair. That pair appears last in
        /// both the signed text and the URL, just before sign.
        /// </summary>
        public bool ResetTransDate(string sheetId, string tableName, string key)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}sheetId={sheetId}&tableName={tableName}&key={key}");
            string url = $"{address}/posapi/Sheet/ResetTransDate?sheetId={sheetId}&tableName={tableName}&key={key}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// operDate is forwarded as the caller's string, and no date formatting happens here.
        /// Whatever format the caller chooses is exactly what is signed and sent.
        /// </summary>
        public List<SheetEntity> GetSheetEntity(string sheetType, string operDate)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}sheetType={sheetType}&operDate={operDate}");
            string url = $"{address}/posapi/Sheet/GetSheetEntity?sheetType={sheetType}&operDate={operDate}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<List<SheetEntity>>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// POST flow: the whole request object becomes the JSON body, and no sign is computed.
        /// DeserializeObject is called without the decimal settings, which makes no difference for
        /// a bool result.
        /// </summary>
        public bool SaveAndApproveEnquiryRequest(SaveAndApproveEnquiryReqRequest request)
        {
            string address = ClientGlobal.BaseAddress;
            string url = $"{address}/posapi/Sheet/SaveAndApproveEnquiryRequest";
            var json = JsonConvert.SerializeObject(request);
            // Unlike the GET methods, nothing from the request is placed in the URL. Every value
            // the server sees travels in the serialized body.
            var httpResponse = HttpUtility.Post(url, json);
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(httpResponse);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the server's typed response object for the returning operation. On success, Data
        /// is handed back even if it is null, and on failure the server's Message is thrown as with
        /// every other method.
        /// </summary>
        public SaveAndApproveSupplierDeliveryReturningResponse SaveAndApproveSupplierDeliveryReturning(SaveAndApproveSupplierDeliveryReturningRequest request)
        {
            string address = ClientGlobal.BaseAddress;
            string url = $"{address}/posapi/Sheet/SaveAndApproveSupplierDeliveryReturning";
            var json = JsonConvert.SerializeObject(request);
            var httpResponse = HttpUtility.Post(url, json);
            var response = JsonConvert.DeserializeObject<ApiResponse<SaveAndApproveSupplierDeliveryReturningResponse>>(httpResponse);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }


        /// <summary>
        /// Signs and sends BranchId and DCBranchId, with capitalized names used identically in both
        /// strings. The result is typed double, so any fractional amount is held in binary floating
        /// point by the time the caller sees it, whatever the decimal parsing setting.
        /// </summary>
        public double GetSumAliedShopAdvReceiptAmt(string BranchId, string DCBranchId)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}BranchId={BranchId}&DCBranchId={DCBranchId}");
            string url = $"{address}/posapi/Sheet/GetSumAliedShopAdvReceiptAmt?BranchId={BranchId}&DCBranchId={DCBranchId}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<double>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Single-parameter GET that signs "deliveryId=…" and returns the server's bool as it is.
        /// </summary>
        public bool ExistsApproveReceiving(string deliveryId)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}deliveryId={deliveryId}");
            string url = $"{address}/posapi/Sheet/ExistsApproveReceiving?deliveryId={deliveryId}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Packs the list and the key into one InsertNonBusinessFlowEntityRequest so that both
        /// travel in a single JSON body. A null or empty list is sent as it is, with no check in
        /// this method, and the string Data from the server is returned.
        /// </summary>
        public string InsertNonBusinessFlowEntity(List<NonBusinessFlowEntity> list, string key)
        {
            var request = new InsertNonBusinessFlowEntityRequest()
            {
                List = list,
                Key = key,
            };

            string address = ClientGlobal.BaseAddress;
            string url = $"{address}/posapi/Sheet/InsertNonBusinessFlowEntity";
            var json = JsonConvert.SerializeObject(request);
            var httpResponse = HttpUtility.Post(url, json);
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(httpResponse);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// The only call here to /posapi/Supplier. It posts the given GetSupplierResponse object as
        /// the body.
        /// </summary>
        public DataTable GetSupplier(GetSupplierResponse request)
        {
            string address = ClientGlobal.BaseAddress;
            string url = $"{address}/posapi/Supplier/GetSupplier";
            var json = JsonConvert.SerializeObject(request);
            var httpResponse = HttpUtility.Post(url, json);
            // Default settings are used here. Newtonsoft infers DataTable column types from the
            // JSON values, so fractional columns come back as double, whereas the GET methods that
            // return DataTable get decimal columns.
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(httpResponse);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// The double actualQty is formatted with the invariant culture, so 1.5 is always sent as
        /// "1.5". The sign and the URL use the same text, so they agree with each other.
        /// </summary>
        public bool GetNoStockFlag(string branchId, string itemId, double actualQty)
        {
            string address = ClientGlobal.BaseAddress;
            string qtyText = actualQty.ToString(CultureInfo.InvariantCulture);
            string sign = SignHelper.Sign($"{""}branchId={branchId}&itemId={itemId}&actualQty={qtyText}");
            // From this method to the end of the file, every endpoint is under /posapi/Sys instead
            // of /posapi/Sheet.
            string url = $"{address}/posapi/Sys/GetNoStockFlag?branchId={branchId}&itemId={itemId}&actualQty={qtyText}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// maxFlowId is an int, interpolated into both strings in the same way, so its text in the
        /// sign and in the URL always matches. The returned DataTable is read with decimal
        /// handling, so fractional columns arrive as decimal.
        /// </summary>
        public DataTable GetBulletinContent(string branchId, int maxFlowId)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}branchId={branchId}&maxFlowId={maxFlowId}");
            string url = $"{address}/posapi/Sys/GetBulletinContent?branchId={branchId}&maxFlowId={maxFlowId}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Parameterless GET that returns the server's string unchanged. A successful response with
        /// no data yields null.
        /// </summary>
        public string GetCustId()
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}");
            string url = $"{address}/posapi/Sys/GetCustId?&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Same parameterless string GET as GetCustId, against the GetCustName endpoint.
        /// </summary>
        public string GetCustName()
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}");
            string url = $"{address}/posapi/Sys/GetCustName?&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// The DataSet is deserialized from a JSON object in which each property becomes one
        /// DataTable named after that property. Because decimal parsing is on, fractional columns
        /// in every table are typed decimal.
        /// </summary>
        public DataSet GetDictTableByType(string type)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}type={type}");
            string url = $"{address}/posapi/Sys/GetDictTableByType?type={type}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataSet>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Parameterless GET that reads a typed GetSysSoftWareAuthInfoResponse. On success it is
        /// returned without further checks.
        /// </summary>
        public GetSysSoftWareAuthInfoResponse GetSysSoftWareAuthInfo()
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}");
            string url = $"{address}/posapi/Sys/GetSysSoftWareAuthInfo?&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<GetSysSoftWareAuthInfoResponse>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the bool from the IsSAAS endpoint. A failure code raises an Exception rather
        /// than returning false, so callers must catch the exception to take any fallback.
        /// </summary>
        public bool IsSAAS()
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}");
            string url = $"{address}/posapi/Sys/IsSAAS?&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Parameterless string GET, with the method name used as the endpoint segment unchanged,
        /// underscore included.
        /// </summary>
        public string ServerMultiVersion_Type()
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}");
            string url = $"{address}/posapi/Sys/ServerMultiVersion_Type?&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Parameterless string GET that passes the server's text straight through. Any structure
        /// inside that string is left for the caller to parse.
        /// </summary>
        public string GetPosTransInfo()
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}");
            string url = $"{address}/posapi/Sys/GetPosTransInfo?&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// CustomFileInfo is written with its full namespace because ElleRio.BaseInfo is not among
        /// this file's using directives. The object is posted as the body, and the string Data is
        /// returned.
        /// </summary>
        public string UpLoadFileInfo(ElleRio.BaseInfo.CustomFileInfo request)
        {
            string address = ClientGlobal.BaseAddress;
            string url = $"{address}/posapi/Sys/UpLoadFileInfo";
            var json = JsonConvert.SerializeObject(request);
            var httpResponse = HttpUtility.Post(url, json);
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(httpResponse);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts an UpLoadSysSetting request body and returns the server's bool. A rejected upload
        /// surfaces as an Exception, not as false, unless the server reports success with false.
        /// </summary>
        public bool UpLoadSysSetting(UpLoadSysSettingRequest request)
        {
            string address = ClientGlobal.BaseAddress;
            string url = $"{address}/posapi/Sys/UpLoadSysSetting";
            var json = JsonConvert.SerializeObject(request);
            var httpResponse = HttpUtility.Post(url, json);
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(httpResponse);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Parameterless GET returning a loosely typed DataTable read with decimal handling. Column
        /// names and types come entirely from the JSON that the server returns.
        /// </summary>
        public DataTable GetDownLoadSysSetting()
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}");
            string url = $"{address}/posapi/Sys/GetDownLoadSysSetting?&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Same POST flow as UpLoadSysSetting, with an UploadItemOrClsDisplayRequest body and a
        /// bool result.
        /// </summary>
        public bool UpLoadItemOrClsDisplay(UploadItemOrClsDisplayRequest request)
        {
            string address = ClientGlobal.BaseAddress;
            string url = $"{address}/posapi/Sys/UpLoadItemOrClsDisplay";
            var json = JsonConvert.SerializeObject(request);
            var httpResponse = HttpUtility.Post(url, json);
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(httpResponse);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Parameterless GET returning a DataTable with decimal-typed fractional columns, built the
        /// same way as GetDownLoadSysSetting.
        /// </summary>
        public DataTable GetDownLoadItemOrClsDisplay()
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}");
            string url = $"{address}/posapi/Sys/GetDownLoadItemOrClsDisplay?&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Signs and sends validateKey, key and branchId in that order. validateKey is an int, so
        /// its text is identical in both strings. The result is wrapped in SyncListResponse of
        /// SysHotKeyConfigEntity.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.SysHotKeyConfigEntity> GetSysHotKeyConfigEntityList(int validateKey,string key,string branchId)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}validateKey={validateKey}&key={key}&branchId={branchId}");
            string url = $"{address}/posapi/Sys/GetSysHotKeyConfigEntityList?validateKey={validateKey}&key={key}&branchId={branchId}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ElleRio.BaseInfo.SysHotKeyConfigEntity>>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts a GetBaseInfoByIdOrNameResponse object as the body and reads a DataSet with
        /// default settings. Fractional columns here come back as double, unlike
        /// GetDictTableByType, which reads its DataSet with decimal handling.
        /// </summary>
        public DataSet GetBaseInfoByIdOrName(GetBaseInfoByIdOrNameResponse request)
        {
            string address = ClientGlobal.BaseAddress;
            string url = $"{address}/posapi/Sys/GetBaseInfoByIdOrName";
            var json = JsonConvert.SerializeObject(request);
            var httpResponse = HttpUtility.Post(url, json);
            var response = JsonConvert.DeserializeObject<ApiResponse<DataSet>>(httpResponse);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Signs and sends rndSeed, branchId and key in that order, all taken as given. The payload
        /// is read as a JSON object whose property names become the dictionary keys and whose
        /// values must convert to int.
        /// </summary>
        public Dictionary<string, int> GetEntityListMaxFlowIds(string rndSeed,string branchId,string key)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}rndSeed={rndSeed}&branchId={branchId}&key={key}");
            string url = $"{address}/posapi/Sys/GetEntityListMaxFlowIds?rndSeed={rndSeed}&branchId={branchId}&key={key}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<Dictionary<string, int>>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Signs and sends flowId, key and branchId in that order, the same order used by the two
        /// methods below. Only the endpoint and the SyncListResponse element type differ among the
        /// three.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.AssistantEntity> GetAssistantEntityList(int flowId,string key, string branchId)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}flowId={flowId}&key={key}&branchId={branchId}");
            string url = $"{address}/posapi/Sys/GetAssistantEntityList?flowId={flowId}&key={key}&branchId={branchId}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ElleRio.BaseInfo.AssistantEntity>>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Same flowId, key and branchId GET as GetAssistantEntityList, returning a
        /// SyncListResponse of DictTableEntity.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.DictTableEntity> GetDictTableEntityList(int flowId, string key, string branchId)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}flowId={flowId}&key={key}&branchId={branchId}");
            string url = $"{address}/posapi/Sys/GetDictTableEntityList?flowId={flowId}&key={key}&branchId={branchId}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ElleRio.BaseInfo.DictTableEntity>>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Same flowId, key and branchId GET again, returning a SyncListResponse of
        /// SysSettingEntity.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.SysSettingEntity> GetSysSettingEntityList(int flowId, string key, string branchId)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}flowId={flowId}&key={key}&branchId={branchId}");
            string url = $"{address}/posapi/Sys/GetSysSettingEntityList?flowId={flowId}&key={key}&branchId={branchId}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ElleRio.BaseInfo.SysSettingEntity>>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns SysSettingEntity items, the same element type as GetSysSettingEntityList, but as
        /// a plain List without the SyncListResponse wrapper. The query signs branchId, posId and
        /// key in that order.
        /// </summary>
        public List<ElleRio.BaseInfo.SysSettingEntity> GetPosFlow(string branchId,string posId,string key)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}branchId={branchId}&posId={posId}&key={key}");
            string url = $"{address}/posapi/Sys/GetPosFlow?branchId={branchId}&posId={posId}&key={key}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.BaseInfo.SysSettingEntity>>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// LastDateTime is forwarded as the caller's string with its capitalized parameter name,
        /// and is not parsed or reformatted. Its text must therefore already be in the form the
        /// server expects, because exactly that text is signed and sent.
        /// </summary>
        public bool GetOverAlllimitFlag(string LastDateTime)
        {
            string address = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign($"{""}LastDateTime={LastDateTime}");
            string url = $"{address}/posapi/Sys/GetOverAlllimitFlag?LastDateTime={LastDateTime}&sign={sign}";
            var json = HttpUtility.Get(url);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json, jsonSerializerSettings);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

    }
}
