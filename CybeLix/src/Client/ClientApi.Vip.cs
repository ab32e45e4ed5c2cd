/*
 * Client-side calls for the member (Vip) endpoints under /posapi/Vip on ClientGlobal.BaseAddress,
 * each making one blocking HTTP request through HttpUtility and unwrapping an ApiResponse
 * envelope. Each method returns the envelope's Data when Code equals ApiCode.成功 and otherwise
 * throws a plain Exception carrying the server's Message. Lookups use GET: the same parameter text
 * goes into the query string and into SignHelper.Sign, and the result travels as the sign
 * parameter. Writes mostly POST the Json.NET serialization of a request object with no sign. GET
 * replies are parsed with FloatParseHandling.Decimal and POST replies with default settings, and
 * the methods keep no state of their own, so none depends on another having run first.
 */
using ElleRio;
using ElleRio.Api;
using ElleRio.BaseInfo;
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
        /// 通过手机号加载会员信息
        /// </summary>
        /// <param name="Mobile"></param>
        /// <returns></returns>
        public RetailCustomerEntity GetCusInfoByMobile(string Mobile)
        {
            // The base address is read on every call, so a change to ClientGlobal.BaseAddress
            // takes effect on the very next request without rebuilding anything here.
            string baseAddress = ClientGlobal.BaseAddress;
            // The first format slot is always filled with an empty string, so the signed text is
            // just the query parameters: Mobile 123 gives Mobile=123, which is exactly the text
            // after the '?' in the URL before sign is appended.
            string param = string.Format("{0}Mobile={1}", "", Mobile);
            // The sign covers only the parameter text, not the base address or the route, so it is
            // the same whichever server the client points at.
            string wcf_sign = SignHelper.Sign(param);
            // The URL repeats the parameters in the same order and spelling as the signed text;
            // renaming or reordering a key in one string but not the other makes the sign describe
            // a different query than the one sent.
            string url = string.Format("{0}/posapi/Vip/GetCusInfoByMobile?Mobile={1}&sign={2}",
                baseAddress, Mobile, wcf_sign);
            // HttpUtility.Get blocks until the reply body arrives; that body must be an
            // ApiResponse JSON object, because an empty body deserializes to null and reading Code
            // then throws NullReferenceException instead of the server message.
            string json = HttpUtility.Get(url);
            // With FloatParseHandling.Decimal, Json.NET reads JSON numbers that have a fraction as
            // decimal wherever the target type leaves the number type open; properties with a
            // declared numeric type still receive that declared type.
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            var response = JsonConvert.DeserializeObject<ApiResponse<RetailCustomerEntity>>(json, t);
            // Any code other than ApiCode.成功 becomes a plain Exception whose text is the server
            // Message, so callers can tell failures apart only by that text, not by exception
            // type.
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // On success the Data object is handed back as deserialized, with no further checks or
            // copying here.
            return response.Data;
        }

        /// <summary>
        /// 雾化柜退回会员余额
        /// </summary>
        /// <returns></returns>
        public bool ReturnSmallChangeByVipId(ReturnSmallChangeByVipIdRequest request)
        {
            // Writes like this one POST the whole request as a JSON body and carry no sign
            // parameter, unlike the GET lookups in this class.
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Vip/ReturnSmallChangeByVipId";
            // Json.NET default settings are used, so the body's property names and values follow
            // the request type's own members and any attributes on them.
            string s = JsonConvert.SerializeObject(request);
            // HttpUtility.Post sends the serialized text as the body and blocks until the reply
            // arrives.
            string json = HttpUtility.Post(url, s);
            // No settings are passed, so untyped floating values would be read as double here; the
            // bool Data is unaffected by that choice.
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 美容卡消费中获取用户总消费次数
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <returns></returns>
        public GetVipCostUserCountResponse GetVipCostUserCount(string sheetNo)
        {
            // Same GET pattern as GetCusInfoByMobile with sheetNo as the only parameter: for
            // sheetNo S1 the signed text is sheetNo=S1 and the query is ?sheetNo=S1&sign=….
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}sheetNo={1}", "", sheetNo);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipCostUserCount?sheetNo={1}&sign={2}",
                baseAddress, sheetNo,wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // The reply is bound to GetVipCostUserCountResponse, so only members that type
            // declares are read from Data.
            var response = JsonConvert.DeserializeObject<ApiResponse<GetVipCostUserCountResponse>>(json, t);
            if ( response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 根据会员ID、门店号、货品ID、零售价获得该会员的指定产品的已兑数量，送货变兑用
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="vipId"></param>
        /// <param name="itemId"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public double GetVipOnGiftNumberHasExchange(string branchId, string vipId, string itemId, string barcode)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}branchId={1}&vipId={2}&itemId={3}&barcode={4}", "",
                branchId, vipId,itemId,barcode);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipOnGiftNumberHasExchange?branchId={1}&vipId={2}&itemId={3}&barcode={4}&sign={5}",
                baseAddress, branchId, vipId, itemId, barcode, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // Data is typed double, so the decimal float setting does not change its type;
            // Json.NET reads a value such as 2.5 and converts it to the double 2.5.
            var response = JsonConvert.DeserializeObject<ApiResponse<double>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 获取会员积分提示
        /// </summary>
        /// <param name="VipId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public String GetVipPointTip(string VipId, string BranchId)
        {
            // Two parameters are signed in the order VipId then BranchId, matching the query;
            // GetVipPointList uses the same pair and order.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}VipId={1}&BranchId={2}", "",
                VipId, BranchId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipPointTip?VipId={1}&BranchId={2}&sign={3}",
                baseAddress, VipId, BranchId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // Data is a plain string that is passed back unchanged for display or further use by
            // the caller.
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 棋牌室会员项目列表
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public Dictionary<string, string> VipProInfoById(string vipId)
        {
            // The only signed parameter is vipId, so vipId V gives the signed text vipId=V.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}vipId={1}", "", vipId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/VipProInfoById?vipId={1}&sign={2}",
                baseAddress, vipId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // Data is bound straight into a Dictionary<string, string>, so the reply's Data must
            // be a JSON object whose property names become the keys.
            var response = JsonConvert.DeserializeObject<ApiResponse<Dictionary<string, string>>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 获取会员消费项目列表
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        public List<VipConsumeItemEntity> GetVipConsumeItem(string VipId)
        {
            // The key is spelled VipId with a capital V both in the signed text and in the URL;
            // the two must keep the same spelling.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}VipId={1}", "", VipId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipConsumeItem?VipId={1}&sign={2}",
                baseAddress, VipId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // Data is bound to a list of VipConsumeItemEntity, one element per entry in the
            // reply's JSON array.
            var response = JsonConvert.DeserializeObject<ApiResponse<List<VipConsumeItemEntity>>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 加载非实体卡门店权限会员
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public SyncListResponse<NoneMatterCardBranchVipEntity> GetNoneMatterCardBranchVipEntityList(int flowId, string key, string branchId)
        {
            // The server route is GetNoneMatterCardBranchVip, shorter than the method name, so
            // searching by route name will not find this method under its own name.
            string baseAddress = ClientGlobal.BaseAddress;
            // flowId is an int formatted by the same string.Format rules in both strings, so
            // flowId 120, key K and branchId 01 give flowId=120&key=K&branchId=01 in the sign and
            // the same text in the query.
            string param = string.Format("{0}flowId={1}&key={2}&branchId={3}", "",
                flowId, key, branchId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetNoneMatterCardBranchVip?flowId={1}&key={2}&branchId={3}&sign={4}",
                baseAddress, flowId, key, branchId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // The result comes wrapped in SyncListResponse, so the caller receives that wrapper
            // rather than a bare list of NoneMatterCardBranchVipEntity.
            var response = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<NoneMatterCardBranchVipEntity>>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 判断该会员是否存在充次流水【用于单据保存时判断会员权限是否不允许充次】
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public bool ExistsRechargeStagingLimitFlow(string vipId)
        {
            // Only vipId is signed; the bool Data is returned exactly as the server sent it.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}vipId={1}", "", vipId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/ExistsRechargeStagingLimitFlow?vipId={1}&sign={2}",
                baseAddress, vipId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 上传会员操作，返回线上会员ID
        /// </summary>
        /// <returns></returns>
        public UploadPaidVipResponse UploadPaidVip(UploadPaidVipRequest request)
        {
            // The body is the serialized UploadPaidVipRequest, and the reply is bound to
            // UploadPaidVipResponse with default Json.NET settings.
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Vip/UploadPaidVip";
            string s = JsonConvert.SerializeObject(request);
            string json = HttpUtility.Post(url, s);
            // Without the decimal setting used by the GET calls, any untyped floating value in
            // this reply would be read as double.
            var response = JsonConvert.DeserializeObject<ApiResponse<UploadPaidVipResponse>>(json);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 更新会员人脸Id
        /// 返回值：0：更新失败 1：更新成功
        /// </summary>
        /// <returns></returns>
        public bool UpdateVipFaceId(string vipId, string faceId)
        {

            // This update goes through GET rather than POST, so vipId and faceId are both signed
            // and sent in the query string instead of in a body.
            string baseAddress = ClientGlobal.BaseAddress;
            // Signed text for vipId V and faceId F is vipId=V&faceId=F, the same text placed after
            // the '?' in the URL.
            string param = string.Format("{0}vipId={1}&faceId={2}", "",
                vipId, faceId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/UpdateVipFaceId?vipId={1}&faceId={2}&sign={3}",
                baseAddress, vipId, faceId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // The outcome is the bool Data of the reply; a failing Code still throws before Data
            // is read.
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 修改会员支付密码
        /// </summary>
        /// <param name="vipcardcode">会员卡号</param>
        /// <param name="newpassword">会员新密码，保存在此字段的密码为一次md5加密后保存进数据库
        /// 如是APP端调用，传进来的参数即为保存的值，不需要再加密
        /// 如是PC端调用，传进来的参数需要再进行md5加密后才保存数据库
        /// </param>
        /// <returns>0：失败；1：成功</returns>
        public bool ChangeVipPwd(ChangeVipPwdRequest request)
        {
            // The request is serialized exactly as the caller filled it, so any password value
            // inside it is sent as set; this method applies no hashing or transformation of its
            // own.
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Vip/ChangeVipPwd";
            string s = JsonConvert.SerializeObject(request);
            string json = HttpUtility.Post(url, s);
            // Data is a bool; a failing Code throws, so false can only come from a reply whose
            // Code was ApiCode.成功.
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 获取会员可使用积分列表
        /// </summary>
        /// <param name="VipId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public List<VipPointPromotionEntity> GetVipPointList(string VipId, string BranchId)
        {
            // Same two parameters and order as GetVipPointTip, VipId then BranchId, but the reply
            // is bound to a list of VipPointPromotionEntity.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}VipId={1}&BranchId={2}", "",
                VipId, BranchId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipPointList?VipId={1}&BranchId={2}&sign={3}",
                baseAddress, VipId, BranchId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            var response = JsonConvert.DeserializeObject<ApiResponse<List<VipPointPromotionEntity>>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        ///重置会员支付密码
        /// </summary>
        /// <param name="vipcardcode">会员卡号</param>
        /// <param name="newpassword">会员新密码，保存在此字段的密码为一次md5加密后保存进数据库
        /// 如是APP端调用，传进来的参数即为保存的值，不需要再加密
        /// 如是PC端调用，传进来的参数需要再进行md5加密后才保存数据库
        /// </param>
        /// <returns>0：失败；1：成功 2：会员卡未启用 3：会员卡停用 8：会员卡不存在 16：会员姓名为空</returns>
        public int VipResetPW(VipResetPWRequest request)
        {
            // POST with the serialized VipResetPWRequest as body and no sign.
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Vip/VipResetPW";
            string s = JsonConvert.SerializeObject(request);
            string json = HttpUtility.Post(url, s);
            // Data is an int status rather than a bool, so a reply whose Code is ApiCode.成功 can
            // still carry a status the caller has to inspect before treating the reset as done.
            var response = JsonConvert.DeserializeObject<ApiResponse<int>>(json);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        ///查询会员某一换购商品的当天和当前月零售数量
        ///返回值格式为 x|y,说明当天零售了x个，当前月零售了y个
        /// </summary>
        /// <param name="isGift">当前点击零售的商品，是否是换购商品</param>
        /// <param name="ItemId">当前点击零售商品的货品ID</param>
        /// <param name="Barcode">当前点击零售商品的条码</param>
        /// <param name="VipId">会员ID</param>
        /// <param name="PromotionId">换购单号 = 单据编号 + 行ID，通过  PromotionId.IndexOf('-') 得到;
        /// 是做换购方案多次零售请求服务器查询已零售多少数量的标识符</param>
        /// <returns></returns>
        public GetVipDayMonthRetailNumResponse GetVipDayMonthRetailNum(bool isGift, string ItemId, string Barcode, string VipId, string PromotionId)
        {
            // isGift is a bool, which string.Format writes as True or False in both strings, so a
            // call with true, I, B, V and P signs
            // isGift=True&ItemId=I&Barcode=B&VipId=V&PromotionId=P.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}isGift={1}&ItemId={2}&Barcode={3}&VipId={4}&PromotionId={5}", "",
                isGift, ItemId, Barcode, VipId, PromotionId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipDayMonthRetailNum?isGift={1}&ItemId={2}&Barcode={3}&VipId={4}&PromotionId={5}&sign={6}",
                baseAddress, isGift, ItemId, Barcode, VipId, PromotionId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // The reply is bound to GetVipDayMonthRetailNumResponse, so its members, not a raw
            // string, reach the caller.
            var response = JsonConvert.DeserializeObject<ApiResponse<GetVipDayMonthRetailNumResponse>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 获取会员资料
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        public VipMEntity GetVipInfoById(string VipId)
        {
            // Single-parameter GET: VipId V gives the signed text VipId=V, and the reply is bound
            // to one VipMEntity.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}VipId={1}", "",VipId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipInfoById?VipId={1}&sign={2}",
                baseAddress, VipId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            var response = JsonConvert.DeserializeObject<ApiResponse<VipMEntity>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 根据输入的关键字查询会员信息
        /// </summary>
        /// <param name="key">会员卡上面输入的关键字，卡号、芯片ID、手机号等</param>
        /// <returns></returns>
        public List<VipMEntity> GetVipByInputStr(string key,bool isIdentity=false,bool isNotByName=false,string Retail_Vip_ReaderCardFlag="0",string mobile="")
        {
            // Every optional parameter is signed and sent even at its default, so a call with only
            // key K signs
            // key=K&isIdentity=False&isNotByName=False&Retail_Vip_ReaderCardFlag=0&mobile= with
            // nothing after the last equals sign.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}key={1}&isIdentity={2}&isNotByName={3}&Retail_Vip_ReaderCardFlag={4}&mobile={5}", "",
                key, isIdentity, isNotByName, Retail_Vip_ReaderCardFlag, mobile);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipByInputStr?key={1}&isIdentity={2}&isNotByName={3}&Retail_Vip_ReaderCardFlag={4}&mobile={5}&sign={6}",
                baseAddress, key, isIdentity, isNotByName, Retail_Vip_ReaderCardFlag, mobile, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // The reply is a list of VipMEntity, so one key can come back with several members and
            // the caller picks among them.
            var response = JsonConvert.DeserializeObject<ApiResponse<List<VipMEntity>>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 礼品使用
        /// </summary>
        /// <param name="retailVipV">会员信息</param>
        /// <param name="gift">礼品信息</param>
        /// <returns>空：成功 非空:提示信息</returns>
        public string GiftUseById(GiftUseByIdRequest request)
        {
            // POST with the serialized GiftUseByIdRequest; the endpoint reports its outcome
            // through the string Data rather than a bool.
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Vip/GiftUseById";
            string s = JsonConvert.SerializeObject(request);
            string json = HttpUtility.Post(url, s);
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(json);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // Per the summary an empty Data means the gift was used and a non-empty one is a
            // message, so the caller still has to test Data after a success Code.
            return response.Data;
        }

        /// <summary>
        /// 查询会员当天零售某一商品的数量之和
        /// </summary>
        /// <param name="vipId">会员ID</param>
        /// <param name="ItemId">商品ID</param>
        /// <returns></returns>
        public int GetVipConsumeItemDaySum(string vipId, string ItemId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}vipId={1}&ItemId={2}", "",
                vipId, ItemId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipConsumeItemDaySum?vipId={1}&ItemId={2}&sign={3}",
                baseAddress, vipId, ItemId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // Data is an int count of today's quantity for that item.
            var response = JsonConvert.DeserializeObject<ApiResponse<int>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 查询会员某一充值方案已经充值了多少次
        /// </summary>
        /// <param name="vipId">会员ID</param>
        /// <param name="RechargeSchemeId">充值方案ID</param>
        /// <returns></returns>
        public int GetVipTimesOnRechargeScheme(string vipId, string RechargeSchemeId)
        {
            // Signed text for vipId V and scheme R is vipId=V&RechargeSchemeId=R, and Data is the
            // int count of recharges on that scheme.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}vipId={1}&RechargeSchemeId={2}", "",
                vipId, RechargeSchemeId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipTimesOnRechargeScheme?vipId={1}&RechargeSchemeId={2}&sign={3}",
                baseAddress, vipId, RechargeSchemeId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            var response = JsonConvert.DeserializeObject<ApiResponse<int>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 计算最大赠送额
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public double GetMaxPresentAmt(double amount, string vipId)
        {
            // amount is the only floating-point argument in this class, which is why this is the
            // one method that passes an explicit culture to string.Format.
            string baseAddress = ClientGlobal.BaseAddress;
            // amount is formatted with the invariant culture, so 12.5 is "12.5" in both the sign
            // and the URL under any client culture, as the server parses it.
            string param = string.Format(CultureInfo.InvariantCulture, "{0}amount={1}&vipId={2}", "",
                amount, vipId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format(CultureInfo.InvariantCulture, "{0}/posapi/Vip/GetMaxPresentAmt?amount={1}&vipId={2}&sign={3}",
                baseAddress, amount, vipId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // Data is typed double; with the decimal setting Json.NET reads a value such as 12.5
            // and converts it to the double 12.5.
            var response = JsonConvert.DeserializeObject<ApiResponse<double>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 汇总会员权限
        /// </summary>
        /// <param name="vipId">会员Id</param>
        /// <param name="isSelectAll">true按店铺形象条件查询,false 按会员指定的门店条件查询</param>
        /// <returns></returns>
        public List<RechargeLimitSummaryEntity> GetRechargeLimitSummary(string vipId, bool isSelectAll)
        {
            // isSelectAll is formatted as True or False in both strings, so vipId V with true
            // signs vipId=V&isSelectAll=True.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}vipId={1}&isSelectAll={2}", "",
                vipId, isSelectAll);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetRechargeLimitSummary?vipId={1}&isSelectAll={2}&sign={3}",
                baseAddress, vipId, isSelectAll, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // The reply is bound to a list of RechargeLimitSummaryEntity, one element per entry in
            // Data.
            var response = JsonConvert.DeserializeObject<ApiResponse<List<RechargeLimitSummaryEntity>>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 获取换购资料
        /// </summary>
        /// <param name="retailId"></param>
        /// <returns></returns>
        public List<VipLimitCashFlowEntity> GetVipLimitCashFlow(string retailId)
        {
            // The lookup is keyed only by retailId, signed as retailId=R for retail id R.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}retailId={1}", "",
                retailId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipLimitCashFlow?retailId={1}&sign={2}",
                baseAddress, retailId, wcf_sign);

            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // Data is bound to a list of VipLimitCashFlowEntity records for that retail id.
            var response = JsonConvert.DeserializeObject<ApiResponse<List<VipLimitCashFlowEntity>>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 是否存在会员手机号
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="mobile"></param>
        /// <returns></returns>
        public bool IsExistMobile(string vipId, string mobile)
        {
            // Both vipId and mobile are signed, vipId=V&mobile=M, and the server's answer comes
            // back as the bool Data.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}vipId={1}&mobile={2}", "",
                vipId, mobile);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/IsExistMobile?vipId={1}&mobile={2}&sign={3}",
                baseAddress, vipId, mobile, wcf_sign);

            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 根据输入的关键字查询老会员信息
        /// </summary>
        /// <param name="key">会员卡上面输入的关键字，卡号、芯片ID、手机号等</param>
        /// <returns></returns>
        public DataTable GetVipOldByInputStr(string key)
        {
            // Single-parameter GET keyed by the same kind of input text that GetVipByInputStr
            // takes, but the result is an untyped DataTable rather than VipMEntity objects.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}key={1}", "",
                key);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipOldByInputStr?key={1}&sign={2}",
                baseAddress, key, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // Json.NET builds the DataTable from an array of row objects and takes each column's
            // type from its value in the first row, so with the decimal setting a first-row value
            // like 3.5 yields a decimal column.
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 变更会员余额【一般不推荐使用这种方式修改余额，余额修改推荐 InsertVipCashFlowAndUpdateBalance 该方法，因为该方法会 结转机制】。
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="amount"></param>
        /// <param name="methodType"></param>
        /// <returns></returns>
        public bool UpdateVipBalanceByIC(UpdateVipBalanceByICRequest request)
        {
            // POST with the serialized UpdateVipBalanceByICRequest and no sign; the bool Data is
            // returned once Code is ApiCode.成功.
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Vip/UpdateVipBalanceByIC";
            string s = JsonConvert.SerializeObject(request);
            string json = HttpUtility.Post(url, s);
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 获取会员积分赠送设置
        /// </summary>
        /// <returns></returns>
        public List<VipGradientIntegralEntity> GetVipGradientIntegralList()
        {
            // With no parameters the signed text is built from the empty prefix alone, and the URL
            // puts sign after '?&', so the query begins with an empty segment before sign.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}", "");
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/GetVipGradientIntegralList?&sign={1}",
                baseAddress, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            // The reply is a list of VipGradientIntegralEntity settings; the method takes no
            // member or store filter.
            var response = JsonConvert.DeserializeObject<ApiResponse<List<VipGradientIntegralEntity>>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 批量保存会员充值
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public List<VipRechargeEntity> InsertVipRechargeEntitys(InsertVipRechargeEntitysRequest request)
        {
            // POST with the caller's InsertVipRechargeEntitysRequest serialized as is; the
            // server's saved records come back as a list of VipRechargeEntity.
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Vip/InsertVipRechargeEntitys";
            string s = JsonConvert.SerializeObject(request);
            string json = HttpUtility.Post(url, s);
            var response = JsonConvert.DeserializeObject<ApiResponse<List<VipRechargeEntity>>>(json);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 保存会员充值流水
        /// </summary>
        /// <param name="list"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<VipRechargeEntity> InsertVipRechargeEntity(List<VipRechargeEntity> list, string key)
        {
            // list and key are wrapped in the same InsertVipRechargeEntitysRequest that
            // InsertVipRechargeEntitys takes, so the two methods share a body shape and differ
            // only in the route they post to.
            InsertVipRechargeEntitysRequest request = new InsertVipRechargeEntitysRequest()
            {
                List = list,
                Key = key
            };
            string baseAddress = ClientGlobal.BaseAddress;
            // The route is the singular InsertVipRechargeEntity, not the plural one used by the
            // method above.
            string url = baseAddress + "/posapi/Vip/InsertVipRechargeEntity";
            string s = JsonConvert.SerializeObject(request);
            string json = HttpUtility.Post(url, s);
            var response = JsonConvert.DeserializeObject<ApiResponse<List<VipRechargeEntity>>>(json);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 是否允许赊销
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="operId"></param>
        /// <returns></returns>
        public bool IsCredit(string vipId, string operId)
        {
            // Signed text for vipId V and operId O is vipId=V&operId=O, and the credit answer
            // comes back as the bool Data.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}vipId={1}&operId={2}", "",
                vipId, operId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/IsCredit?vipId={1}&operId={2}&sign={3}",
                baseAddress, vipId, operId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 退卡
        /// </summary>
        /// <returns></returns>
        public bool ReturnCard(ReturnCardRequest request)
        {
            // POST with the serialized ReturnCardRequest and no sign; the bool Data is returned
            // after a success Code.
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Vip/ReturnCard";
            string s = JsonConvert.SerializeObject(request);
            string json = HttpUtility.Post(url, s);
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 判断会员卡是否拥有开卡
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public bool isFirstDeposit(string vipId)
        {
            // The route keeps the lower-case isFirstDeposit spelling of the method name; vipId V
            // gives the signed text vipId=V.
            string baseAddress = ClientGlobal.BaseAddress;
            string param = string.Format("{0}vipId={1}", "",
                vipId);
            string wcf_sign = SignHelper.Sign(param);
            string url = string.Format("{0}/posapi/Vip/isFirstDeposit?vipId={1}&sign={2}",
                baseAddress, vipId, wcf_sign);
            string json = HttpUtility.Get(url);
            JsonSerializerSettings t = new JsonSerializerSettings() { FloatParseHandling = FloatParseHandling.Decimal };
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json, t);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        ///【允许单据自行指定单号时使用】保存会员余额变动流水并更新会员卡余额，适用于会员卡余额充值、年卡退卡、余额退款、会员卡计次消费（美容院使用）。
        ///【修改该方法的原因】 之前 InsertVipCashFlowAndUpdateBalance ① 自动生成单号，② 无法指定业务店铺
        /// 注意：如果一个VipId的VipCashFlowSheetNo 在数据库中已经存在，则不保存
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public bool InsertVipCashFlowAndUpdateBalance(VipCashFlowEntity request)
        {
            // Unlike the other writes, the body is the VipCashFlowEntity itself rather than a
            // dedicated request wrapper, so every member of that entity is serialized and sent.
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Vip/InsertVipCashFlowAndUpdateBalance";
            string s = JsonConvert.SerializeObject(request);
            string json = HttpUtility.Post(url, s);
            // Data is a bool, and a failing Code throws before it is read, so false only comes
            // from a reply marked as ApiCode.成功.
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(json);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }

        /// <summary>
        /// 更换会员卡
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="vipCode"></param>
        /// <param name="branchId"></param>
        /// <param name="operId"></param>
        /// <param name="reason"></param>
        /// <returns> 0表示失败，1表示成功</returns>
        public int ChangeVipCard(ChangeVipCardRequest request)
        {
            // POST with the serialized ChangeVipCardRequest; the reply carries an int Data instead
            // of a bool.
            string baseAddress = ClientGlobal.BaseAddress;
            string url = baseAddress + "/posapi/Vip/ChangeVipCard";
            string s = JsonConvert.SerializeObject(request);
            string json = HttpUtility.Post(url, s);
            // Default settings are used, as in the other POST methods, and the int Data is
            // returned only when Code is ApiCode.成功.
            var response = JsonConvert.DeserializeObject<ApiResponse<int>>(json);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
    }
}
