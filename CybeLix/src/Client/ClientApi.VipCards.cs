/*
 * Wraps the server's Vip endpoints under /posapi/Vip as blocking client calls, and each call reads
 * ClientGlobal.BaseAddress when it runs, so a changed address applies to the next call.
 * Query-style calls put their arguments in the URL and add a sign value that SignHelper computes
 * from the same name=value text. Calls that take a request object serialize it to JSON and POST it
 * with no sign, and VipSettleExec posts XML instead. Every reply is parsed as an ApiResponse
 * envelope: Code 10 returns Data, and any other code is thrown as a plain Exception carrying the
 * Message. No state is shared beyond the base address, and the calls need no fixed order.
 */
using ElleRio.Api;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using ElleRio.Upgrade;
using Newtonsoft.Json;
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace CybeLix.Client
{
    public partial class ClientApi
    {
        #region VipBll
        /// <summary>
        /// Sends a card swap as a signed GET and returns the integer Data of the reply. Amounts
        /// such as Integral and BalanceAmt arrive as strings, so the caller decides their text
        /// format, and they go into the signed text and the query exactly as given.
        /// </summary>
        public int ChangeVipCardByBak(string NewVipId, string OldVipId, string Integral, string DispenseBranch, string OperId, string BalanceAmt, string Num1)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            // The signed text holds the same names, in the same order and with the same values, as
            // the query string built next, minus the sign pair itself. If a parameter is added,
            // renamed or reordered in only one of the two strings, the sign no longer matches the
            // query it travels with.
            string str = SignHelper.Sign($"{"" }NewVipId={NewVipId}&OldVipId={OldVipId}&Integral={Integral}&DispenseBranch={DispenseBranch}&OperId={OperId}&BalanceAmt={BalanceAmt}&Num1={Num1}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/ChangeVipCardByBak?NewVipId={NewVipId}&OldVipId={OldVipId}&Integral={Integral}&DispenseBranch={DispenseBranch}&OperId={OperId}&BalanceAmt={BalanceAmt}&Num1={Num1}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            // Decimal float handling makes Json.NET read fractional JSON numbers as decimal tokens
            // instead of double. For a typed int Data the declared type still decides, but untyped
            // payloads such as DataTable columns keep exact values.
            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<int>>(data, setting);
            // Code 10 is the only success value checked. Any other code becomes an Exception with
            // the server's Message, whatever Data holds, so callers see failure only as an
            // exception. A body that is not JSON at all fails earlier, inside DeserializeObject,
            // with a JsonException.
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Returns one member's consume records for a date range. The parameter spelled begindate
        /// keeps that lower-case form in both the signed text and the URL, and both date strings
        /// are passed through unchanged, so they must already be in the format the endpoint
        /// expects.
        /// </summary>
        public List<RetailEntityS> GetVipConsumeDetailEntity(string VipId, string begindate, string EndDate, string BranchId, string OperId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }VipId={VipId}&begindate={begindate}&EndDate={EndDate}&BranchId={BranchId}&OperId={OperId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipConsumeDetailEntity?VipId={VipId}&begindate={begindate}&EndDate={EndDate}&BranchId={BranchId}&OperId={OperId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<List<RetailEntityS>>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Fetches cash-flow records for a member. Here the operator parameter is spelled operId
        /// with a lower-case first letter, and that exact spelling goes into both the signed text
        /// and the query string.
        /// </summary>
        public List<VipCashFlowEntity> GetVipCashFlow(string BeginDate, string EndDate, string operId, string VipId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }BeginDate={BeginDate}&EndDate={EndDate}&operId={operId}&VipId={VipId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipCashFlow?BeginDate={BeginDate}&EndDate={EndDate}&operId={operId}&VipId={VipId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<List<VipCashFlowEntity>>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Returns member change history for a branch, operator and date range as a DataTable built
        /// straight from the reply's Data.
        /// </summary>
        public DataTable GetVipChangeFlow(string VipId, string BeginDate, string EndDate, string BranchId, string OperId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }VipId={VipId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchId={BranchId}&OperId={OperId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipChangeFlow?VipId={VipId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchId={BranchId}&OperId={OperId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            // Json.NET's DataTable converter takes each column's type from the first row's token.
            // With decimal float handling, a first value of 12.50 makes that column decimal rather
            // than double, and a first value of 12 makes it Int64.
            var ret = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Sends a single key through a signed GET and returns the server's string Data unchanged.
        /// </summary>
        public string CutoverVipInfo(string key)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }key={key}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/CutoverVipInfo?key={key}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<string>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Returns a DataSet. Json.NET's DataSet converter parses each named table in Data with the
        /// same per-column type inference as a single DataTable, so the decimal float setting
        /// applies to every table.
        /// </summary>
        public DataSet GetVipList(string where)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }where={where}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipList?where={where}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<DataSet>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Looks up one member's base record by VipId through a signed GET and returns the parsed
        /// VipMEntity.
        /// </summary>
        public VipMEntity GetVipBaseInfo(string VipId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }VipId={VipId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipBaseInfo?VipId={VipId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<VipMEntity>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// POSTs the request as JSON with no sign value. The reply is parsed with default settings,
        /// so how numbers are read depends only on the declared property types of
        /// OpenVipCardResponse.
        /// </summary>
        public OpenVipCardResponse OpenVipCard(OpenVipCardRequest request)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string url = $"{BaseAddress}/posapi/Vip/OpenVipCard";  // 获取完整 URL
            string json = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, json);

            var ret = JsonConvert.DeserializeObject<ApiResponse<OpenVipCardResponse>>(data); // 解析 JSON
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// integral is formatted with the invariant culture into both the signed text and the URL,
        /// so both places use the same string, with a point for decimals as the server reads it.
        /// </summary>
        public DataTable GetVipIntegralChange(string vipId, string branchId, string vipClsId, double integral)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            // For example, integral 12.5 becomes 12.5, and 100.0 becomes 100 with no trailing
            // fraction, so the signed text and the URL both carry the shortest form.
            string integralText = integral.ToString(CultureInfo.InvariantCulture);
            string str = SignHelper.Sign($"{"" }vipId={vipId}&branchId={branchId}&vipClsId={vipClsId}&integral={integralText}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipIntegralChange?vipId={vipId}&branchId={branchId}&vipClsId={vipClsId}&integral={integralText}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Packs seven loose arguments into an IntegralTransferRequest and posts it as JSON. Unlike
        /// the other POST calls in this file, the reply is parsed with decimal float handling,
        /// which cannot change a bool Data.
        /// </summary>
        public bool IntegralTransfer(string branchId, string vipId, double integral, double TransAmt, string TransFlag, string EncryBalance, string operId)
        {
            // Each argument is copied to the property of the same name. integral and TransAmt stay
            // doubles, so Json.NET writes them as JSON numbers rather than as preformatted text.
            IntegralTransferRequest request = new IntegralTransferRequest();
            request.branchId = branchId;
            request.vipId = vipId;
            request.integral = integral;
            request.TransAmt = TransAmt;
            request.TransFlag = TransFlag;
            request.EncryBalance = EncryBalance;
            request.operId = operId;


            string BaseAddress = ClientGlobal.BaseAddress;
            string url = $"{BaseAddress}/posapi/Vip/IntegralTransfer";  // 获取完整 URL
            string json = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, json);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            // A Data of false with Code 10 is returned as false, not thrown, so callers must check
            // the bool as well as catch exceptions.
            var ret = JsonConvert.DeserializeObject<ApiResponse<bool>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Marks a card through a JSON POST of the given request. A false Data with Code 10 comes
        /// back as false rather than as an exception.
        /// </summary>
        public bool MakeLost(MakeLostRequest request)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string url = $"{BaseAddress}/posapi/Vip/MakeLost";  // 获取完整 URL
            string json = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, json);


            var ret = JsonConvert.DeserializeObject<ApiResponse<bool>>(data); // 解析 JSON
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }

        /// <summary>
        /// Sends the given request as a JSON POST with the same envelope handling as MakeLost and
        /// returns its bool Data.
        /// </summary>
        public bool DeLost(DeLostRequest request)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string url = $"{BaseAddress}/posapi/Vip/DeLost";  // 获取完整 URL
            string json = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, json);


            var ret = JsonConvert.DeserializeObject<ApiResponse<bool>>(data); // 解析 JSON
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Posts the merge request as JSON and returns the integer Data of a successful reply.
        /// </summary>
        public int MergeVipCard(MergeVipCardRequest request)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string url = $"{BaseAddress}/posapi/Vip/MergeVipCard";  // 获取完整 URL
            string json = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, json);


            var ret = JsonConvert.DeserializeObject<ApiResponse<int>>(data); // 解析 JSON
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// The lookup value is sent under the parameter name VipId, both in the signed text and in
        /// the URL, and the reply is parsed as a list of VipMEntity rather than a single record.
        /// </summary>
        public List<VipMEntity> GetVipInfoByMobile(string VipId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }VipId={VipId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipInfoByMobile?VipId={VipId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<List<VipMEntity>>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Posts the photo update request as JSON and returns the bool Data. A false result with
        /// Code 10 is not turned into an exception.
        /// </summary>
        public bool UpdateVipPhotoInfo(UpdateVipPhotoInfoRequest request)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string url = $"{BaseAddress}/posapi/Vip/UpdateVipPhotoInfo";  // 获取完整 URL
            string json = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, json);


            var ret = JsonConvert.DeserializeObject<ApiResponse<bool>>(data); // 解析 JSON
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Posts the request as JSON and returns the typed response from a successful reply, parsed
        /// with default number handling.
        /// </summary>
        public OpenNoneMatterCardResponse OpenNoneMatterCard(OpenNoneMatterCardRequest request)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string url = $"{BaseAddress}/posapi/Vip/OpenNoneMatterCard";  // 获取完整 URL
            string json = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, json);


            var ret = JsonConvert.DeserializeObject<ApiResponse<OpenNoneMatterCardResponse>>(data); // 解析 JSON
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Posts the return request as JSON and passes the bool Data back unchanged when Code is
        /// 10.
        /// </summary>
        public bool ReturnVipConsumeItem(ReturnVipConsumeItemRequest request)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string url = $"{BaseAddress}/posapi/Vip/ReturnVipConsumeItem";  // 获取完整 URL
            string json = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, json);


            var ret = JsonConvert.DeserializeObject<ApiResponse<bool>>(data); // 解析 JSON
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }

        /// <summary>
        /// Serializes the whole VipMEntity as the JSON body, so every serializable member of the
        /// entity is sent, and returns the integer Data of the reply.
        /// </summary>
        public int VipUpdateInfo(VipMEntity request)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string url = $"{BaseAddress}/posapi/Vip/VipUpdateInfo";  // 获取完整 URL
            string json = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, json);


            var ret = JsonConvert.DeserializeObject<ApiResponse<int>>(data); // 解析 JSON
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        public bool VipSettleExec(XElement request)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string url = $"{BaseAddress}/posapi/Vip/VipSettleExec";  // 获取完整 URL
            // XElement.ToString() yields indented XML text without an XML declaration. That text
            // is what PostXml sends, while the reply is still read as a JSON ApiResponse<bool>.
            string xml = request.ToString();
            string data = HttpUtility.PostXml(url, xml);


            var ret = JsonConvert.DeserializeObject<ApiResponse<bool>>(data); // 解析 JSON
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        #endregion

        #region 同步Api
        /// <summary>
        /// Starts the sync calls, which all take an int flowId plus key and branchId. flowId is
        /// formatted into the signed text and the URL the same way both times, so the two always
        /// agree.
        /// </summary>
        public SyncListResponse<VipEntity> GetVipEntityList(int flowId, string key, string branchId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }flowId={flowId}&key={key}&branchId={branchId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipEntityList?flowId={flowId}&key={key}&branchId={branchId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            // Here Data is a string rather than an object. Code is checked before any
            // decompression, so a failed reply never reaches DataUtil.Decompress.
            var ret = JsonConvert.DeserializeObject<ApiResponse<string>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            // The decompressed text goes through a second JSON parse with the same decimal
            // settings. Malformed decompressed text therefore throws a JsonException here, even
            // after Code 10 has passed.
            string str1 = DataUtil.Decompress(ret.Data);
            return JsonConvert.DeserializeObject<SyncListResponse<VipEntity>>(str1, setting);
        }

        /// <summary>
        /// Uses the same query shape as GetVipEntityList, but Data is parsed directly as a
        /// SyncListResponse with no decompression step. Moving a payload between the two styles
        /// means changing the parse path too.
        /// </summary>
        public SyncListResponse<VipPhotoEntity> GetVipPhotoEntityList(int flowId, string key, string branchId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }flowId={flowId}&key={key}&branchId={branchId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipPhotoEntityList?flowId={flowId}&key={key}&branchId={branchId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<VipPhotoEntity>>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }

        /// <summary>
        /// Pulls member class records for sync with the same flowId, key and branchId query and a
        /// directly parsed SyncListResponse.
        /// </summary>
        public SyncListResponse<VipClsEntity> GetVipClsEntityList(int flowId, string key, string branchId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }flowId={flowId}&key={key}&branchId={branchId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipClsEntityList?flowId={flowId}&key={key}&branchId={branchId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<VipClsEntity>>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }


        /// <summary>
        /// Pulls recharge scheme records for sync, signed and parsed the same way as the other
        /// direct sync lists in this region.
        /// </summary>
        public SyncListResponse<RechargeSchemeManageEntity> GetRechargeSchemeManageEntity(int flowId, string key, string branchId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }flowId={flowId}&key={key}&branchId={branchId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetRechargeSchemeManageEntity?flowId={flowId}&key={key}&branchId={branchId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<RechargeSchemeManageEntity>>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }

        /// <summary>
        /// Returns a DataTable for one scheme id. Its column types follow the first row's tokens
        /// under decimal float handling, as described for GetVipChangeFlow.
        /// </summary>
        public DataTable SelectRechargeSchemeEntity(string SchemeId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }SchemeId={SchemeId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/SelectRechargeSchemeEntity?SchemeId={SchemeId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }

        /// <summary>
        /// Sends the scheme id through a signed GET and returns the integer Data as the server
        /// reports it.
        /// </summary>
        public int GetPresentGiftsById(string rechargeSchemeId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }rechargeSchemeId={rechargeSchemeId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetPresentGiftsById?rechargeSchemeId={rechargeSchemeId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<int>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }

        public List<VipCashFlowEntity> InsertVipCashFlowEntity(List<VipCashFlowEntity> list,string key)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            // The list and key travel together inside one JSON body, so key is neither in the URL
            // nor signed, unlike the key arguments of the GET sync calls.
            InsertVipCashFlowEntityRequest request = new InsertVipCashFlowEntityRequest{List=list,Key=key};
            string url = $"{BaseAddress}/posapi/Vip/InsertVipCashFlowEntity";  // 获取完整 URL
            string json = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, json);


            // The reply's Data is a list of VipCashFlowEntity, parsed with default settings, and
            // it is returned in place of the list that was passed in.
            var ret = JsonConvert.DeserializeObject<ApiResponse<List<VipCashFlowEntity>>>(data); // 解析 JSON
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        #endregion

        #region 查询Api
        /// <summary>
        /// Looks up one member record by VipId through its own endpoint path, with the same
        /// signing, decimal parsing and Code 10 check as GetVipBaseInfo.
        /// </summary>
        public VipMEntity GetVipInfoByIdInBak(string VipId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }VipId={VipId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipInfoByIdInBak?VipId={VipId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<VipMEntity>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Fetches one member's photo record as a VipPhotoEntity through a signed GET keyed by
        /// VipId.
        /// </summary>
        public VipPhotoEntity GetVipPhotoInfo(string VipId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }VipId={VipId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipPhotoInfo?VipId={VipId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<VipPhotoEntity>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// Removal is requested through a signed GET carrying only VipId, and the bool Data reports
        /// the outcome. A false result with Code 10 is returned, not thrown.
        /// </summary>
        public bool DeleteVipPhotoInfo(string VipId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }VipId={VipId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/DeleteVipPhotoInfo?VipId={VipId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<bool>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }

        /// <summary>
        /// Posts the whole photo entity as JSON with no sign value and returns the bool Data of a
        /// successful reply.
        /// </summary>
        public bool InsertVipPhotoInfo(VipPhotoEntity request)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string url = $"{BaseAddress}/posapi/Vip/InsertVipPhotoInfo";  // 获取完整 URL
            string json = JsonConvert.SerializeObject(request);
            string data = HttpUtility.Post(url, json);


            var ret = JsonConvert.DeserializeObject<ApiResponse<bool>>(data); // 解析 JSON
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }

        /// <summary>
        /// Signs VipId and ItemId in that order and returns the integer Data unchanged. Any meaning
        /// of particular values is left to the caller.
        /// </summary>
        public int ValidateVipRetailByItem(string VipId, string ItemId)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }VipId={VipId}&ItemId={ItemId}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/ValidateVipRetailByItem?VipId={VipId}&ItemId={ItemId}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<int>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        /// <summary>
        /// rndSeed is signed and sent as text in the same way as branchId and key. The reply is a
        /// list of VipRechargeSynEntity parsed with decimal float handling.
        /// </summary>
        public List<VipRechargeSynEntity> GetVipRechargeSynEntityFromBranch(string rndSeed, string branchId, string key)
        {
            string BaseAddress = ClientGlobal.BaseAddress;
            string str = SignHelper.Sign($"{"" }rndSeed={rndSeed}&branchId={branchId}&key={key}"); // 获取 Sign 值
            string url = $"{BaseAddress }/posapi/Vip/GetVipRechargeSynEntityFromBranch?rndSeed={rndSeed}&branchId={branchId}&key={key}&sign={str}";  // 获取完整 URL
            string data = HttpUtility.Get(url);

            var setting = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal,
            };

            var ret = JsonConvert.DeserializeObject<ApiResponse<List<VipRechargeSynEntity>>>(data, setting);
            if (ret.Code != 10)
            {
                throw new Exception(ret.Message);
            }

            return ret.Data;
        }
        #endregion
    }

}
