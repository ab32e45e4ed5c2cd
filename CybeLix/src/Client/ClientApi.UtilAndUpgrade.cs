/*
 * Wraps server endpoints under /posapi/Sys, /posapi/Upgrade, /posapi/Util and /posapi/Vip as
 * blocking client calls. Each call unwraps the Data of an ApiResponse envelope. GET calls put
 * their arguments in the query string and append a sign computed from that same name=value text,
 * without the base address. Calls that take a request object serialize it to JSON and send it with
 * HttpUtility.Post, with no sign. Every method reads ClientGlobal.BaseAddress at call time and
 * throws an Exception with the server's Message whenever Code is not 10. The methods share no
 * other state and need no call order.
 */
namespace CybeLix.Client
{
    using ElleRio.Api;
    using ElleRio.BaseInfo;
    using ElleRio.Upgrade.Api;
    using ElleRio.Upgrade.BaseInfo;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;

    public partial class ClientApi
    {
        /// <summary>
        /// Fetches a GetAllPOSTrancingResponse for one operator and branch. LastDateTime goes into
        /// both the signed text and the URL as the caller formats it, so the server receives
        /// exactly that text.
        /// </summary>
        public GetAllPOSTrancingResponse GetAllPOSTrancing(string LastDateTime, string OperId, string PosBranchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            // The empty first argument leaves the signed text equal to the query without base
            // address or sign. For LastDateTime "T", OperId "7" and PosBranchId "B1", Sign
            // receives "LastDateTime=T&OperId=7&PosBranchId=B1", in the same order as the URL
            // below. Any change to names or order must be made in both lines.
            string sign = SignHelper.Sign(string.Format("{0}LastDateTime={1}&OperId={2}&PosBranchId={3}", new object[] { "", LastDateTime, OperId, PosBranchId }));
            string url = string.Format("{0}/posapi/Sys/GetAllPOSTrancing?LastDateTime={1}&OperId={2}&PosBranchId={3}&sign={4}", new object[] { baseAddress, LastDateTime, OperId, PosBranchId, sign });
            // The second argument, 0x7530 (30000), is the value nearly every call in this class
            // passes. CheckVersion and CheckUpgradeVersion pass 0x493e0 and IsAiAuthorization
            // passes 0x1388.
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            // With Decimal handling, Newtonsoft reads JSON floating numbers as decimal instead of
            // double wherever the target type is untyped. Typed double or decimal properties are
            // unaffected.
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<GetAllPOSTrancingResponse> response = JsonConvert.DeserializeObject<ApiResponse<GetAllPOSTrancingResponse>>(data, settings);
            // Code 10 is the only value treated as success. Any other code ends the call with the
            // server's Message and Data is discarded, so callers see either a result or an
            // exception.
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            // On success Data is returned as deserialized, which may be null if the server sent
            // none.
            return response.Data;
        }

        /// <summary>
        /// Returns the server's string payload for a flowId/key pair. The signed text here is
        /// "flowId=5&amp;key=k" for flowId 5 and key "k".
        /// </summary>
        public string GetFreshSendScalesSpecialPriceFromMssql(int flowId, string key)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            // flowId is formatted with the current culture by string.Format. An int has no decimal
            // separator, so the signed text and the URL agree.
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}", "", flowId, key));
            string url = string.Format("{0}/posapi/Sys/GetFreshSendScalesSpecialPriceFromMssql?flowId={1}&key={2}&sign={3}", new object[] { baseAddress, flowId, key, sign });
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Same request shape and signing as GetFreshSendScalesSpecialPriceFromMssql, against the
        /// BarcodeMarkFormMssql endpoint.
        /// </summary>
        public string BarcodeMarkFormMssql(int flowId, string key)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}", "", flowId, key));
            string url = string.Format("{0}/posapi/Sys/BarcodeMarkFormMssql?flowId={1}&key={2}&sign={3}", new object[] { baseAddress, flowId, key, sign });
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Takes no arguments, so the signed text is the empty string and the URL carries only
        /// sign.
        /// </summary>
        public int GetSocketServerPost()
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}", ""));
            // The query starts with "?&", an empty pair before sign. The sign value is still the
            // one computed from the empty text above.
            string url = string.Format("{0}/posapi/Sys/GetSocketServerPost?&sign={1}", baseAddress, sign);
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            // Data is an int. A missing Data field leaves it at 0, which a caller cannot tell
            // apart from a real 0.
            ApiResponse<int> response = JsonConvert.DeserializeObject<ApiResponse<int>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Same empty-text signing as GetSocketServerPost. It returns the string payload, which is
        /// null if the server sent none.
        /// </summary>
        public string GetSocketServerIp()
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}", ""));
            string url = string.Format("{0}/posapi/Sys/GetSocketServerIp?&sign={1}", baseAddress, sign);
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the list as a JSON array and returns the list the server sends back in Data. The
        /// returned list is a new deserialized object, not the one passed in.
        /// </summary>
        public List<SysLogEntity> InsertSysLogEntity(List<SysLogEntity> request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Sys/InsertSysLogEntity";
            string body = JsonConvert.SerializeObject(request);
            // POST calls add no sign parameter, so only the body and the URL reach the server.
            string data = HttpUtility.Post(url, body, 0x7530);
            // Unlike the GET calls, POST responses are deserialized with default settings, so
            // floats in untyped positions become double.
            ApiResponse<List<SysLogEntity>> response = JsonConvert.DeserializeObject<ApiResponse<List<SysLogEntity>>>(data);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns one SyncListResponse page for the given flowId, key and branchId. The three
        /// values appear in the same order in the signed text and the query.
        /// </summary>
        public SyncListResponse<DoubleScreenFileEntity> GetDoubleScreenFileEntity(int flowId, string key, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            // For flowId 0, key "a" and branchId "B1", the signed text is
            // "flowId=0&key=a&branchId=B1".
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", new object[] { "", flowId, key, branchId }));
            string url = string.Format("{0}/posapi/Sys/GetDoubleScreenFileEntity?flowId={1}&key={2}&branchId={3}&sign={4}", new object[] { baseAddress, flowId, key, branchId, sign });
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<DoubleScreenFileEntity>> response = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<DoubleScreenFileEntity>>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts a KMFile and returns the KMFile from the response, so whatever the server fills in
        /// arrives in a new object rather than in request.
        /// </summary>
        public KMFile DownLoadFile(KMFile request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Upgrade/DownLoadFile";
            string body = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, body, 0x7530);
            ApiResponse<KMFile> response = JsonConvert.DeserializeObject<ApiResponse<KMFile>>(data);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the ClientInfo and returns the server's ServerInfo.
        /// </summary>
        public ServerInfo CheckVersion(ClientInfo request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Upgrade/CheckVersion";
            string body = JsonConvert.SerializeObject(request);
            // This call passes 0x493e0 (300000), ten times the 0x7530 used by most other calls.
            // The same value appears in CheckUpgradeVersion.
            string data = HttpUtility.Post(url, body, 0x493e0);
            ApiResponse<ServerInfo> response = JsonConvert.DeserializeObject<ApiResponse<ServerInfo>>(data);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Same body, timeout argument and envelope handling as CheckVersion, but against the
        /// CheckUpgradeVersion endpoint.
        /// </summary>
        public ServerInfo CheckUpgradeVersion(ClientInfo request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Upgrade/CheckUpgradeVersion";
            string body = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, body, 0x493e0);
            ApiResponse<ServerInfo> response = JsonConvert.DeserializeObject<ApiResponse<ServerInfo>>(data);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the Data field as a DateTime parsed by Newtonsoft from the response text. With
        /// default settings, a date string's offset or Z suffix decides the resulting DateTime
        /// kind.
        /// </summary>
        public DateTime GetIISServerCurrentTime()
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}", ""));
            string url = string.Format("{0}/posapi/Upgrade/GetIISServerCurrentTime?&sign={1}", baseAddress, sign);
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            // If Data is absent, the result is DateTime.MinValue rather than an exception, because
            // DateTime is a value type.
            ApiResponse<DateTime> response = JsonConvert.DeserializeObject<ApiResponse<DateTime>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Same as GetIISServerCurrentTime but under /posapi/Util. Both are unsigned-argument GETs
        /// whose signed text is empty.
        /// </summary>
        public DateTime GetServerDateTime()
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}", ""));
            string url = string.Format("{0}/posapi/Util/GetServerDateTime?&sign={1}", baseAddress, sign);
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<DateTime> response = JsonConvert.DeserializeObject<ApiResponse<DateTime>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the string payload of GetSqlVersionService, signed over the empty text.
        /// </summary>
        public string GetSqlVersionService()
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}", ""));
            string url = string.Format("{0}/posapi/Util/GetSqlVersionService?&sign={1}", baseAddress, sign);
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the string payload of GetRetailBranchIdType, signed over the empty text.
        /// </summary>
        public string GetRetailBranchIdType()
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}", ""));
            string url = string.Format("{0}/posapi/Util/GetRetailBranchIdType?&sign={1}", baseAddress, sign);
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Wraps the dictionary and branch id into one InsertUserLogRequest, so the JSON body is a
        /// single object rather than the bare dictionary.
        /// </summary>
        public bool WcfInsertUserLog(Dictionary<string, string> dataDic, string BranchId)
        {
            // dataDic is assigned as the same dictionary instance. Changes the caller makes before
            // serialization below will be sent.
            InsertUserLogRequest request = new InsertUserLogRequest {
                Data = dataDic,
                BranchId = BranchId
            };
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Util/WcfInsertUserLog";
            string body = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, body, 0x7530);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(data);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the server's bool for a branch, operator, date and duty time. Date and DutyTime
        /// are passed through as text, so their format is whatever the caller supplies.
        /// </summary>
        public bool HasAccount(string BranchId, string OperId, string Date, string DutyTime)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            // The signed text lists BranchId, OperId, Date and DutyTime in the same order as the
            // URL. For example: "BranchId=B1&OperId=7&Date=D&DutyTime=1".
            string sign = SignHelper.Sign(string.Format("{0}BranchId={1}&OperId={2}&Date={3}&DutyTime={4}", new object[] { "", BranchId, OperId, Date, DutyTime }));
            string url = string.Format("{0}/posapi/Util/HasAccount?BranchId={1}&OperId={2}&Date={3}&DutyTime={4}&sign={5}", new object[] { baseAddress, BranchId, OperId, Date, DutyTime, sign });
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the server's string answer for one MAC address. The signed text is "macAddress="
        /// followed by the argument exactly as passed.
        /// </summary>
        public string MacAddrIsApproving(string macAddress)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}macAddress={1}", "", macAddress));
            string url = string.Format("{0}/posapi/Util/MacAddrIsApproving?macAddress={1}&sign={2}", baseAddress, macAddress, sign);
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the AddMacAddReqRequest and returns the string in Data.
        /// </summary>
        public string AddMacAddReq(AddMacAddReqRequest request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Util/AddMacAddReq";
            string body = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, body, 0x7530);
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(data);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the server's bool for custId. The signed text is "custId=" plus the id.
        /// </summary>
        public bool IsExistMobileNum(string custId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}custId={1}", "", custId));
            string url = string.Format("{0}/posapi/Util/IsExistMobileNum?custId={1}&sign={2}", baseAddress, custId, sign);
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the server's bool for a branch and POS id. Unlike the other calls, it reports
        /// unparsable responses with the URL and raw text.
        /// </summary>
        public bool IsAiAuthorization(string BranchId, string PosId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}BranchId={1}&PosId={2}", "", BranchId, PosId));
            string url = string.Format("{0}/posapi/Util/IsAiAuthorization?BranchId={1}&PosId={2}&sign={3}", baseAddress, BranchId, PosId, sign);
            // This call passes the smallest second argument in the class, 0x1388 (5000) against
            // the usual 0x7530.
            string data = HttpUtility.Get(url, 0x1388);
            ApiResponse<bool> response = null;
            // response starts as null and is only assigned inside the try. The Code check below
            // runs only if deserialization did not throw.
            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings();
                // Ignore makes JSON nulls leave the target members at their defaults instead of
                // being assigned.
                settings.NullValueHandling = NullValueHandling.Ignore;
                settings.FloatParseHandling = FloatParseHandling.Decimal;
                response = JsonConvert.DeserializeObject<ApiResponse<bool>>(data, settings);
            }
            catch
            {
                // Any exception from deserialization is replaced by one whose message holds the
                // full request URL, including sign, and the raw response text.
                throw new Exception(string.Format("Json解析错误:Url:{0},数据集:{1}", url, data));
            }
            // This check runs outside the try, so a non-10 code surfaces with the server's Message
            // and not the parse-error text.
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the UploadPosVersionRequest and returns the bool in Data.
        /// </summary>
        public bool UpLoadPosVersion(UploadPosVersionRequest request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Util/UpLoadPosVersion";
            string body = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, body, 0x7530);
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(data);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the string in Data for a branch and the value passed as LoginIp.
        /// </summary>
        public string GetPosIdByBranchIdAndMac(string BranchId, string LoginIp)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            // The parameter named LoginIp is signed and sent under the query name LoginIp,
            // whatever the value actually holds.
            string sign = SignHelper.Sign(string.Format("{0}BranchId={1}&LoginIp={2}", "", BranchId, LoginIp));
            string url = string.Format("{0}/posapi/Util/GetPosIdByBranchIdAndMac?BranchId={1}&LoginIp={2}&sign={3}", new object[] { baseAddress, BranchId, LoginIp, sign });
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Same flowId/key/branchId request and signing as GetDoubleScreenFileEntity, returning a
        /// SyncListResponse of SysMacAddrEntity.
        /// </summary>
        public SyncListResponse<SysMacAddrEntity> GetSysMacAddrEntityList(int flowId, string key, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", new object[] { "", flowId, key, branchId }));
            string url = string.Format("{0}/posapi/Util/GetSysMacAddrEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", new object[] { baseAddress, flowId, key, branchId, sign });
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<SysMacAddrEntity>> response = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<SysMacAddrEntity>>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the server's bool for a MAC and branch. The signed text is "macAddr=" plus the
        /// MAC, then "&amp;BranchId=" plus the branch, matching the URL order.
        /// </summary>
        public bool UpdateBranchMac(string macAddr, string BranchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}macAddr={1}&BranchId={2}", "", macAddr, BranchId));
            string url = string.Format("{0}/posapi/Util/UpdateBranchMac?macAddr={1}&BranchId={2}&sign={3}", new object[] { baseAddress, macAddr, BranchId, sign });
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Signed over the empty text. A true result needs both a reachable server and Code 10 with
        /// Data true; a false Data is returned as false, not thrown.
        /// </summary>
        public bool ConnectionTest()
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}", ""));
            string url = string.Format("{0}/posapi/Util/ConnectionTest?&sign={1}", baseAddress, sign);
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<bool> response = JsonConvert.DeserializeObject<ApiResponse<bool>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            // Network failures come from HttpUtility.Get above this check and are not caught here,
            // so callers must handle them as well as the Code exception.
            return response.Data;
        }

        /// <summary>
        /// Returns the string payload for an item list, branch and sheet. itemIdList is sent as one
        /// text value, so any separators inside it are part of both the signed text and the query.
        /// </summary>
        public string GetBarcodePrintDataBrServices(string itemIdList, string branchId, string sheetId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            // The signed text is "itemIdList=" plus the list, then "&branchId=" and "&sheetId=",
            // in the same order as the URL.
            string sign = SignHelper.Sign(string.Format("{0}itemIdList={1}&branchId={2}&sheetId={3}", new object[] { "", itemIdList, branchId, sheetId }));
            string url = string.Format("{0}/posapi/Util/GetBarcodePrintDataBrServices?itemIdList={1}&branchId={2}&sheetId={3}&sign={4}", new object[] { baseAddress, itemIdList, branchId, sheetId, sign });
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the GetDownLoadPictureRequest and returns the ItemPicEntity list from Data, which
        /// may be null if the server sent none.
        /// </summary>
        public List<ItemPicEntity> GetDownLoadPicture(GetDownLoadPictureRequest request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Util/GetDownLoadPicture";
            string body = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, body, 0x7530);
            ApiResponse<List<ItemPicEntity>> response = JsonConvert.DeserializeObject<ApiResponse<List<ItemPicEntity>>>(data);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the DownLoadPictureFileRequest and returns the DownLoadPictureFileResponse from
        /// Data.
        /// </summary>
        public DownLoadPictureFileResponse DownLoadPictureFile(DownLoadPictureFileRequest request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Util/DownLoadPictureFile";
            string body = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, body, 0x7530);
            ApiResponse<DownLoadPictureFileResponse> response = JsonConvert.DeserializeObject<ApiResponse<DownLoadPictureFileResponse>>(data);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the string payload for an operator and branch. The signed text is "operId=" plus
        /// operId, then "&amp;BranchId=" plus BranchId.
        /// </summary>
        public string TestPrintPriceTag(string operId, string BranchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}operId={1}&BranchId={2}", "", operId, BranchId));
            string url = string.Format("{0}/posapi/Util/TestPrintPriceTag?operId={1}&BranchId={2}&sign={3}", new object[] { baseAddress, operId, BranchId, sign });
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Calls the Vip controller with one key, signed as "key=" plus the key, and returns the
        /// string payload.
        /// </summary>
        public string GetVipPrintService(string key)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}key={1}", "", key));
            string url = string.Format("{0}/posapi/Vip/GetVipPrintService?key={1}&sign={2}", baseAddress, key, sign);
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<string> response = JsonConvert.DeserializeObject<ApiResponse<string>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the IntegralExchangeRequest and returns the IntegralExchangeResponse from Data.
        /// </summary>
        public IntegralExchangeResponse IntegralExchange(IntegralExchangeRequest request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Vip/IntegralExchange";
            string body = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, body, 0x7530);
            ApiResponse<IntegralExchangeResponse> response = JsonConvert.DeserializeObject<ApiResponse<IntegralExchangeResponse>>(data);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Takes a SendAuthCodeResponse as its request body and returns the int in Data, which is 0
        /// if the server sent none.
        /// </summary>
        public int SendAuthCode(SendAuthCodeResponse request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Vip/SendAuthCode";
            string body = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, body, 0x7530);
            ApiResponse<int> response = JsonConvert.DeserializeObject<ApiResponse<int>>(data);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns Data as a DataTable built by Newtonsoft from a JSON array of row objects.
        /// </summary>
        public DataTable GetRechargeStagingLimitFlow(string vipId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}vipId={1}", "", vipId));
            string url = string.Format("{0}/posapi/Vip/GetRechargeStagingLimitFlow?vipId={1}&sign={2}", baseAddress, vipId, sign);
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            // Newtonsoft's DataTable converter picks each column type from the first row's values.
            // With Decimal float handling, a fractional number there makes the column decimal
            // rather than double.
            ApiResponse<DataTable> response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// The parameter is named str, so the base address is held in baseAddress and the signature in
        /// sign here. Do not swap them when editing.
        /// </summary>
        public GetVipRetailIndentByStrResponse GetVipRetailIndentByStr(string str)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            // The signed text is "str=" plus str, and the URL repeats the same text under the name
            // str.
            string sign = SignHelper.Sign(string.Format("{0}str={1}", "", str));
            string url = string.Format("{0}/posapi/Vip/GetVipRetailIndentByStr?str={1}&sign={2}", baseAddress, str, sign);
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<GetVipRetailIndentByStrResponse> response = JsonConvert.DeserializeObject<ApiResponse<GetVipRetailIndentByStrResponse>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns a DataTable of gifts. Unlike every other call here, it passes its signed text to
        /// SignHelper.MD5Encrypt and escapes one argument in the URL.
        /// </summary>
        public DataTable GetGiftByIntegralExchange(string vipId, string branchId, string vipClsId, double integral, string strWhere, string itemBrandId, string itemClsId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            // integral is formatted with the invariant culture, both here and in the URL, so the
            // value 12.5 is sent as "12.5" under any client culture. Both lines must change together.
            // strWhere may hold '&', which SignHelper.Sign would split, so the names are given here
            // lower-case in the server's sorted order and the text is hashed whole.
            string sign = SignHelper.MD5Encrypt(string.Format("branchid={1}&integral={3}&itembrandid={5}&itemclsid={6}&strwhere={4}&vipclsid={2}&vipid={0}", new object[] { vipId, branchId, vipClsId, integral.ToString(CultureInfo.InvariantCulture), strWhere, itemBrandId, itemClsId }));
            // Only strWhere is passed through Uri.EscapeDataString, while the signed text above
            // holds it unescaped. For strWhere "a b", the URL carries "a%20b" and the signed text
            // "a b". A null strWhere becomes empty in both.
            string url = string.Format("{0}/posapi/Vip/GetGiftByIntegralExchange?vipId={1}&branchId={2}&vipClsId={3}&integral={4}&strWhere={5}&itemBrandId={6}&itemClsId={7}&sign={8}", new object[] { baseAddress, vipId, branchId, vipClsId, integral.ToString(CultureInfo.InvariantCulture), Uri.EscapeDataString(strWhere ?? ""), itemBrandId, itemClsId, sign });
            string data = HttpUtility.Get(url, 0x7530);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.FloatParseHandling = FloatParseHandling.Decimal;
            ApiResponse<DataTable> response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(data, settings);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            // Data is returned with columns typed from the first row, as described for
            // GetRechargeStagingLimitFlow.
            return response.Data;
        }
    }
}
