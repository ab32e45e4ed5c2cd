/*
 * Wraps remote POS API endpoints for member data, shop settings, sold-out flags, return flags and
 * order uploads, one synchronous method per endpoint, each building its URL from
 * ClientGlobal.BaseAddress and sending it through HttpUtility. GET calls join their query
 * parameters into one text, pass that exact text to SignHelper.Sign and append the result as a
 * trailing sign parameter. POST calls send a JSON body made by JsonConvert and add no sign. Every
 * method reads an ApiResponse envelope from the reply, throws an Exception carrying its Message
 * unless Code equals 200, and otherwise returns its Data.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net;

namespace CybeLix.Client
{
    public partial class ClientApi
    {
        #region 门店会员从总部同步方法

        /// <summary>
        /// The signed text is built in the same parameter order and with the same spelling as the
        /// query string, so the signature covers exactly the values the URL sends. The other
        /// methods in this region follow this same pattern, with only the route and the entity type
        /// changing.
        /// </summary>
        public ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipClsBranchGrantEntity> GetVipClsBranchGrantEntityList(int flowId, string key, string branchId)
        {
            // The base address is read anew on each call, so a change to ClientGlobal.BaseAddress
            // takes effect on the next request.
            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign("flowId=" + flowId + $"&key=" + key + $"&branchId=" + branchId + "");
            url = url + "/posapi/Vip/GetVipClsBranchGrantEntityList?" + "flowId=" + flowId + "&key=" + key + "&branchId=" + branchId + "&sign=" + sgin + "";
            // Every call in this file passes the same 30000 value to HttpUtility.
            var res = HttpUtility.Get(url, 30000);
            // With FloatParseHandling.Decimal, Json.NET reads JSON numbers that have a fraction as
            // decimal rather than double wherever the target type leaves it open.
            var resObj = JsonConvert.DeserializeObject<ApiResponse<ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipClsBranchGrantEntity>>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            // Code is a nullable int, so an envelope with no code compares as not equal to 200 and
            // also throws.
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }

        /// <summary>
        /// Same signed GET as GetVipClsBranchGrantEntityList, but for group relation rows on its
        /// own route.
        /// </summary>
        public ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipGroupRelationEntity> GetVipGroupRelationEntityList(int flowId, string key, string branchId)
        {
            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign("flowId=" + flowId + $"&key=" + key + $"&branchId=" + branchId + "");
            url = url + "/posapi/Vip/GetVipGroupRelationEntityList?" + "flowId=" + flowId + "&key=" + key + "&branchId=" + branchId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipGroupRelationEntity>>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        public ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipClsItemClsGrantEntity> GetVipClsItemClsGrantEntityList(int flowId, string key, string ItemClsId)
        {
            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign("flowId=" + flowId + $"&key=" + key + $"&ItemClsId=" + ItemClsId + "");
            url = url + "/posapi/Vip/GetVipClsItemClsGrantEntityList?" + "flowId=" + flowId + "&key=" + key + "&ItemClsId=" + ItemClsId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipClsItemClsGrantEntity>>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        /// <summary>
        /// Signed GET for credit branch grant rows, keyed by branch.
        /// </summary>
        public ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipCreditBranchGrantEntity> GetVipCreditBranchGrantEntityList(int flowId, string key, string branchId)
        {
            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign("flowId=" + flowId + $"&key=" + key + $"&branchId=" + branchId + "");
            url = url + "/posapi/Vip/GetVipCreditBranchGrantEntityList?" + "flowId=" + flowId + "&key=" + key + "&branchId=" + branchId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipCreditBranchGrantEntity>>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        /// <summary>
        /// Signed GET for base integral rows. The argument order and signing order are the same as
        /// its neighbours.
        /// </summary>
        public ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipBaseIntegralEntity> GetVipBaseIntegralEntityList(int flowId, string key, string branchId)
        {
            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign("flowId=" + flowId + $"&key=" + key + $"&branchId=" + branchId + "");
            url = url + "/posapi/Vip/GetVipBaseIntegralEntityList?" + "flowId=" + flowId + "&key=" + key + "&branchId=" + branchId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipBaseIntegralEntity>>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        /// <summary>
        /// Signed GET for refer settings rows of one branch.
        /// </summary>
        public ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipReferComSettingEntity> GetVipReferComSettingEntityList(int flowId, string key, string branchId)
        {
            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign("flowId=" + flowId + $"&key=" + key + $"&branchId=" + branchId + "");
            url = url + "/posapi/Vip/GetVipReferComSettingEntityList?" + "flowId=" + flowId + "&key=" + key + "&branchId=" + branchId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipReferComSettingEntity>>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        /// <summary>
        /// Signed GET for multiple integral rows, the last of the branch-keyed list fetches in this
        /// region.
        /// </summary>
        public ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipMultipleIntegralEntity> GetVipMultipleIntegralEntityList(int flowId, string key, string branchId)
        {
            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign("flowId=" + flowId + $"&key=" + key + $"&branchId=" + branchId + "");
            url = url + "/posapi/Vip/GetVipMultipleIntegralEntityList?" + "flowId=" + flowId + "&key=" + key + "&branchId=" + branchId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.VipMultipleIntegralEntity>>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        #endregion

        #region 获取VIP卡类型名称
        /// <summary>
        /// Only one parameter is signed. The interpolated string gives the same
        /// "vipClsCardFlag=value" text that concatenation would.
        /// </summary>
        public string GetVipClsCardFlagName(string vipClsCardFlag)
        {
            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign($"vipClsCardFlag={vipClsCardFlag}");
            url = url + "/posapi/Vip/GetVipClsCardFlagName?" + "vipClsCardFlag=" + vipClsCardFlag + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            // The envelope carries a plain string, so the returned name is whatever text the
            // server put in Data.
            var resObj = JsonConvert.DeserializeObject<ApiResponse<string>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        #endregion

        #region 验证会员储值活动
        /// <summary>
        /// A false from the server is returned to the caller as false. Only a Code other than 200
        /// turns into an exception.
        /// </summary>
        public bool ValidateRechargeScheme(string RechargeSchemeId)
        {
            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign($"RechargeSchemeId={RechargeSchemeId}");
            url = url + "/posapi/Vip/ValidateRechargeScheme?" + "RechargeSchemeId=" + RechargeSchemeId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            // Data is a non-nullable bool, so an envelope with no Data yields false.
            var resObj = JsonConvert.DeserializeObject<ApiResponse<bool>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        #endregion

        #region 会员积分兑换
        /// <summary>
        /// The whole request object is serialized as the JSON body, and no sign parameter is
        /// computed for this POST.
        /// </summary>
        public bool VipPointExchange(ElleRio.Api.VipPointExchangeRequest request)
        {
            string url = ClientGlobal.BaseAddress;
            url = url + "/posapi/Vip/VipPointExchange";
            var content = JsonConvert.SerializeObject(request);
            var res = HttpUtility.Post(url, content, 30000);
            // These settings are not passed here because the target is a bool, so there is no
            // float value to interpret.
            var resObj = JsonConvert.DeserializeObject<ApiResponse<bool>>(res);
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        #endregion

        #region 获取会员计划充值规则

        /// <summary>
        /// Three values are signed in the order schemeId, planId, branchId, the same order the URL
        /// uses.
        /// </summary>
        public List<ElleRio.Sheet.RechargeSchemeItemRecordEntity> GetRechargeSchemeItemRecordEntity(string schemeId, string planId, string branchId)
        {

            string url = ClientGlobal.BaseAddress;
            // For schemeId "S1", planId "P2" and branchId "01", this signs
            // "schemeId=S1&planId=P2&branchId=01", which is exactly the query text before the sign
            // parameter.
            string sgin = SignHelper.Sign($"schemeId={schemeId}&planId="+planId+$"&branchId=" + branchId + "");
            url = url + "/posapi/Vip/GetRechargeSchemeItemRecordEntity?" + "schemeId=" + schemeId + "&planId="+planId+"&branchId=" + branchId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.Sheet.RechargeSchemeItemRecordEntity>>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        #endregion

        #region 会员自定义属性

        /// <summary>
        /// A single type value is both the signed text and the only query parameter, and the reply
        /// is a list of property definitions.
        /// </summary>
        public List<ElleRio.BaseInfo.CustomerPropertyEntity> GetCustomerPropertyEntity(string type)
        {

            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign("type="+type+"");
            url = url + "/posapi/Vip/GetCustomerPropertyEntity?" + "type=" + type + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.BaseInfo.CustomerPropertyEntity>>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
      
        /// <summary>
        /// Json.NET builds the DataTable columns from the JSON it reads. Because floats are read as
        /// decimal here, fractional columns come back as decimal.
        /// </summary>
        public DataTable GetVipProInfoData(string VipId)
        {

            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign("VipId="+VipId+"");
            url = url + "/posapi/Vip/GetVipProInfoData?" + "VipId=" + VipId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        /// <summary>
        /// The dictionary and VipId are wrapped in one request object. Json.NET writes a
        /// Dictionary&lt;string, string&gt; as a JSON object whose property names are the
        /// dictionary keys.
        /// </summary>
        public bool saveVipProEntityInfo(Dictionary<string, string> dataDic, string VipId)
        {
            var request = new ElleRio.Api.InsertVipProInfoRequest()
            {
                Data = dataDic,
                VipId = VipId
            };
            string url = ClientGlobal.BaseAddress;
            // POST routes carry no query string, so nothing after the path is signed.
            url = url + "/posapi/Vip/saveVipProEntityInfo";
            var content = JsonConvert.SerializeObject(request);
            var res = HttpUtility.Post(url, content, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<bool>>(res);
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        #endregion

        #region 门店设置
        /// <summary>
        /// The entity is posted as-is. GetEvtatixBranchSet reads back the same
        /// EvtatixBranchSetEntity type.
        /// </summary>
        public bool UpLoadEvtatixBranchSet(ElleRio.BaseInfo.EvtatixBranchSetEntity request)
        {
            string url = ClientGlobal.BaseAddress;
            url = url + "/posapi/Evtatix/UpLoadEvtatixBranchSet";
            var content = JsonConvert.SerializeObject(request);
            var res = HttpUtility.Post(url, content, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<bool>>(res);
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        #endregion

        #region 沽清
        /// <summary>
        /// Signs branchId then itemId, matching the URL order. The server's bool answer is returned
        /// unchanged.
        /// </summary>
        public bool UpdateEvtatixItemStockFlag(string branchId, string itemId)
        {
            string url = ClientGlobal.BaseAddress;
            // For branchId "01" and itemId "A9" the signed text is "branchId=01&itemId=A9".
            string sgin = SignHelper.Sign("branchId=" + branchId + $"&itemId=" + itemId + "");
            url = url + "/posapi/Evtatix/UpdateEvtatixItemStockFlag?" + "branchId=" + branchId + "&itemId=" + itemId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<bool>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        /// <summary>
        /// Returns a DataTable whose columns are built from the reply, with fractional numbers
        /// typed as decimal because of the settings below.
        /// </summary>
        public DataTable GetEvtatixFullOrSoldOutByBranchId(string branchId)
        {
            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign("branchId=" + branchId + "");
            url = url + "/posapi/Evtatix/GetEvtatixFullOrSoldOutByBranchId?" + "branchId=" + branchId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            // Any Code other than 200 throws before the table is returned, so a caller never
            // receives a partly read result.
            var resObj = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        #endregion

        #region 小店设置
        /// <summary>
        /// BranchId and POSId keep their capitalization in both the signed text and the URL, so the
        /// two stay in step.
        /// </summary>
        public ElleRio.BaseInfo.EvtatixBranchSetEntity GetEvtatixBranchSet(string BranchId, string POSId)
        {
            string url = ClientGlobal.BaseAddress;
            string sgin = SignHelper.Sign("BranchId=" + BranchId + $"&POSId=" + POSId + "");
            url = url + "/posapi/Evtatix/GetEvtatixBranchSet?" + "BranchId=" + BranchId + "&POSId=" + POSId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            // The reply is read straight into EvtatixBranchSetEntity, the same type
            // UpLoadEvtatixBranchSet posts.
            var resObj = JsonConvert.DeserializeObject<ApiResponse<ElleRio.BaseInfo.EvtatixBranchSetEntity>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        #endregion
        #region 小店订单及退货上传

        /// <summary>
        /// The list and key are wrapped together in InsertEvtatixRetailEntityRequest, so the body
        /// is a JSON object with List and Key members.
        /// </summary>
        public List<ElleRio.Sheet.EvtatixRetailEntity> InsertEvtatixRetailEntity(List<ElleRio.Sheet.EvtatixRetailEntity> list, string key)
        {
            var request = new ElleRio.Api.InsertEvtatixRetailEntityRequest()
            {
                List = list,
                Key = key
            };
            string url = ClientGlobal.BaseAddress;
            url = url + "/posapi/Evtatix/InsertEvtatixRetailEntity";
            var content = JsonConvert.SerializeObject(request);
            var res = HttpUtility.Post(url, content, 30000);
            // The server answers with a list of the same entity type, which is returned to the
            // caller.
            var resObj = JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.Sheet.EvtatixRetailEntity>>>(res);
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }

        /// <summary>
        /// The list itself is the body, so it goes out as a bare JSON array rather than wrapped
        /// with other members.
        /// </summary>
        public List<ElleRio.EvtatixRefundQuestionEntity> InsertEvtatixRefundQuestionEntity(List<ElleRio.EvtatixRefundQuestionEntity> request ,string key)
        {
            string url = ClientGlobal.BaseAddress;
            url = url + "/posapi/Evtatix/InsertEvtatixRefundQuestionEntity";
            var content = JsonConvert.SerializeObject(request);
            var res = HttpUtility.Post(url, content, 30000);
            // The reply list is deserialized with default settings because its element type fixes
            // every field type.
            var resObj = JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.EvtatixRefundQuestionEntity>>>(res);
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }

        /// <summary>
        /// Signs and sends the single RTSheetId value. Whatever text the server returns in Data is
        /// passed back.
        /// </summary>
        public string UpdateDeliveryNoteStatus(string RTSheetId)
        {
            string url = ClientGlobal.BaseAddress;
            // The signed text is "RTSheetId=" plus the value, the same characters that follow the
            // "?" in the URL.
            string sgin = SignHelper.Sign("RTSheetId="+RTSheetId+"");
            url = url + "/posapi/Evtatix/UpdateDeliveryNoteStatus?" + "RTSheetId=" + RTSheetId + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<string>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        /// <summary>
        /// Signed GET keyed by xddid that returns the flag as text, the same xddid that
        /// UpdateEvtatixReturnFlag takes.
        /// </summary>
        public string GetEvtatixReturnFlag(string xddid)
        {
            string url = ClientGlobal.BaseAddress;
            // For xddid "X1" the signed text is "xddid=X1".
            string sgin = SignHelper.Sign("xddid=" + xddid + "");
            url = url + "/posapi/Evtatix/GetEvtatixReturnFlag?" + "xddid=" + xddid + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            var resObj = JsonConvert.DeserializeObject<ApiResponse<string>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        /// <summary>
        /// The amount is turned into text with the invariant culture in the signed text and in the
        /// URL, so both carry the same digits; for example 12.5 appears as 12.5 in each.
        /// </summary>
        public int UpdateEvtatixReturnFlag(string xddid,string EvtatixReturnFlag,double EvtatixReturnAmt)
        {
            string url = ClientGlobal.BaseAddress;
            // The three values are signed in the order xddid, EvtatixReturnFlag, EvtatixReturnAmt,
            // the same order the URL uses on the next line.
            string sgin = SignHelper.Sign("xddid=" + xddid + $"&EvtatixReturnFlag=" + EvtatixReturnFlag + $"&EvtatixReturnAmt=" + EvtatixReturnAmt.ToString(CultureInfo.InvariantCulture) + "");
            url = url + "/posapi/Evtatix/UpdateEvtatixReturnFlag?" + "xddid=" + xddid + "&EvtatixReturnFlag=" + EvtatixReturnFlag + "&EvtatixReturnAmt=" + EvtatixReturnAmt.ToString(CultureInfo.InvariantCulture) + "&sign=" + sgin + "";
            var res = HttpUtility.Get(url, 30000);
            // The server's integer answer is returned as-is. An envelope without Data yields 0,
            // since int is not nullable.
            var resObj = JsonConvert.DeserializeObject<ApiResponse<int>>(res, new JsonSerializerSettings { FloatParseHandling = FloatParseHandling.Decimal });
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        /// <summary>
        /// postContent is posted unchanged, so the caller must pass text that is already
        /// serialized. The route is InsertEvtatixOrderRefundVoEntity, which differs from this
        /// method's name.
        /// </summary>
        public int InsertEvtatixReturnRetailEntity(string postContent)
        {
            string url = ClientGlobal.BaseAddress;
            url = url + "/posapi/Evtatix/InsertEvtatixOrderRefundVoEntity";
            var res = HttpUtility.Post(url, postContent, 30000);
            // The reply carries an int, which is returned after the Code check passes.
            var resObj = JsonConvert.DeserializeObject<ApiResponse<int>>(res);
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        #endregion

        #region 上传有赞订单信息

        /// <summary>
        /// Wraps the list and key in InsertYSOrderEntityRequest and posts it as one JSON object.
        /// </summary>
        public List<ElleRio.Sheet.YSOrderEntity> InsertYSOrderEntity(List<ElleRio.Sheet.YSOrderEntity> list, string key)
        {
            var request = new ElleRio.Api.InsertYSOrderEntityRequest()
            {
                List = list,
                Key = key
            };
            string url = ClientGlobal.BaseAddress;
            url = url + "/posapi/YS/InsertYSOrderEntity";
            var content = JsonConvert.SerializeObject(request);
            var res = HttpUtility.Post(url, content, 30000);
            // The server's list of YSOrderEntity is returned. A non-200 Code throws instead.
            var resObj = JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.Sheet.YSOrderEntity>>>(res);
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }

        /// <summary>
        /// Same wrapped upload as InsertYSOrderEntity, but for return orders on their own route.
        /// </summary>
        public List<ElleRio.Sheet.YSReturnOrderEntity> InsertYSReturnOrderEntity(List<ElleRio.Sheet.YSReturnOrderEntity> list, string key)
        {
            var request = new ElleRio.Api.InsertYSReturnOrderEntityRequest()
            {
                List = list,
                Key = key
            };
            string url = ClientGlobal.BaseAddress;
            url = url + "/posapi/YS/InsertYSReturnOrderEntity";
            var content = JsonConvert.SerializeObject(request);
            var res = HttpUtility.Post(url, content, 30000);
            // The reply is read as a list of YSReturnOrderEntity, matching the type that was sent.
            var resObj = JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.Sheet.YSReturnOrderEntity>>>(res);
            if (resObj.Code != (int?)HttpStatusCode.OK)
            {
                throw new Exception(resObj.Message);
            }
            return resObj.Data;
        }
        #endregion

    }
}
