/*
 * Exposes mobile-client operations that return JSON text. LoginIn checks the account and password
 * through BaseInfoServ and returns a result code. On success it also returns the grant and
 * delivery settings. Every other public operation first passes the PwdXX token to LoginOnValidate,
 * which leaves the operator id in Message, and then calls the matching BaseInfoServ method with
 * that id. ReturnRusult carries the status, code, error text and one auxiliary value. A failed
 * validation always returns the serialized ReturnRusult at once; after success, some operations
 * return it and others return BaseInfoServ's own result serialized instead.
 */
using MireLio.BLL.Shop;
using MireLio.Contract.IOnMobile;
using ElleRio.BaseInfo;
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace MireLio.Realize.OnMobine
{
    /// <summary>
    /// 条码的返回类型
    /// </summary>
    class ReturnRusult
    {
        /// <summary>
        /// 执行结果的状态
        /// </summary>
        public bool resultBool { get; set; }
        /// <summary>
        /// 返回结果的错误类型
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 返回结果的错误信息
        /// </summary>
        public string resultError { get; set; }
        /// <summary>
        /// 辅助返回结果
        /// </summary>
        public string Message { get; set; }
    }
    /// <summary>
    /// 手机端服务
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class MobileService : IMobileService
    {
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="Id">用户账号</param>
        /// <param name="Pwd">用户密码</param>
        /// <returns>Json登录结果</returns>
        public string LoginIn(string Id, string Pwd)
        {
            // The whole ReturnRusult is serialized, null fields included, so the client always
            // gets resultBool, Code, resultError and Message in one JSON object.
            return JsonConvert.SerializeObject(Login(Id, Pwd));
        }
        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="Pwd"></param>
        /// <returns></returns>
        ReturnRusult Login(string Id, string Pwd)
        {
            ReturnRusult result = new ReturnRusult();
            // The stored password is fetched before the emptiness checks, so Id, and the value
            // returned here, must be non-null for the Trim calls below.
            string RtnPwd = BaseInfoServ.Login(Id);
            // A blank Id, or an empty stored password for it, gives code 002 before any password
            // comparison.
            if (Id.Trim() == "" || RtnPwd.Trim() == "")
            {
                result.resultBool = false;
                result.Code = "002";
                result.resultError = "登录失败";
            }
            else if (Pwd == RtnPwd)
            {
                string Error = "";
                // GetIsHasGrant fills Error through ref; a grant of "-1" counts as refusal, and
                // Error becomes resultError with code 010.
                string Grant = BaseInfoServ.GetIsHasGrant(Id, ref Error);
                if (Grant == "-1")
                {
                    result.resultBool = false;
                    result.Code = "010";
                    result.resultError = Error;
                }
                else
                {
                    result.resultBool = true;
                    string DeliverySetting = BaseInfoServ.GetDeliverySetting();
                    // UpdateLoginStr runs only on this successful branch, and its return value
                    // goes to the client in Message.
                    string UpdateLogin = UpdateLoginStr(Id);
                    // Two settings are packed into Code; for example, DeliverySetting "1" and
                    // Grant "3" give "DeliverySetting=1;Grant=3".
                    result.Code = "DeliverySetting=" + DeliverySetting + ";Grant=" + Grant;
                    result.Message = UpdateLogin;
                }
            }
            else
            {
                // The comparison with the stored value is exact and case-sensitive; any mismatch
                // gives code 001.
                result.resultBool = false;
                result.Code = "001";
                result.resultError = "帐号或者密码错误";
            }
            return result;
        }

        /// <summary>
        /// Delegates to BaseInfoServ.UpdateLoginStr; it is called only from the success branch of
        /// Login.
        /// </summary>
        string UpdateLoginStr(string OperId)
        {
            return BaseInfoServ.UpdateLoginStr(OperId);
        }
        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="PwdXX"></param>
        /// <returns></returns>
        ReturnRusult LoginOnValidate(string PwdXX)
        {
            ReturnRusult result = new ReturnRusult();
            // PwdXX decrypts to text of the form operator id, semicolon, rest; the decrypted text
            // only supplies the id, and the check below compares the encrypted PwdXX itself.
            string PwdStr = Quanerel.Core.StreamUtil.Decrypt(PwdXX, "YOUR_KEY");
            if (PwdStr.Contains(';'))
            {
                // Only the first part is used; decrypted text "1001;abc" gives operator id 1001,
                // and any further semicolons are ignored.
                string[] OperIDAndPwd = PwdStr.Split(';');
                if (OperIDAndPwd[0] != "")
                {
                    // The whole token must equal what GetPwdStr returns for that operator; any
                    // other stored value gives code 004.
                    if (BaseInfoServ.GetPwdStr(OperIDAndPwd[0]) == PwdXX)
                    {
                        result.resultBool = true;
                        // On success Message holds the operator id, and every caller passes
                        // result.Message to BaseInfoServ as the operator.
                        result.Message = OperIDAndPwd[0];
                    }
                    else
                    {
                        result.resultBool = false;
                        result.Code = "004";
                        result.resultError = "该用户已在其他地方登录";
                    }
                }
                else
                {
                    // An empty id before the semicolon is treated the same as having no semicolon:
                    // code 002.
                    result.resultBool = false;
                    result.Code = "002";
                    result.resultError = "未登录";
                }
            }
            else
            {
                result.resultBool = false;
                result.Code = "002";
                result.resultError = "未登录";
            }
            return result;
        }
        /// <summary>
        /// 修改用户密码
        /// </summary>
        /// <param name="OldPwd">旧密码</param>
        /// <param name="NewPwd">新密码</param>
        /// <param name="PwdXX">加密登录信息</param>
        /// <returns>Json修改结果</returns>
        public string UpdatePwd(string OldPwd, string NewPwd, string PwdXX)
        {
            // The validated result is reused, so a successful reply still carries resultBool true
            // and the operator id in Message.
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);//判断登录是否正常
            // A row count of zero or less is reported as code 005.
            if (BaseInfoServ.UpdatePwd(result.Message, OldPwd, NewPwd) <= 0)//修改密码
            {
                result.resultBool = false;
                result.Code = "005";
                result.resultError = "密码错误";
            }
            return JsonConvert.SerializeObject(result);
        }
        /// <summary>
        /// 获取商品分类等级
        /// </summary>
        /// <returns>Json等级结果</returns>
        public string GetItemClsLevels(string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);
            // Code carries the level data here, not an error code.
            result.Code = BaseInfoServ.GetItemClsLevels();
            return JsonConvert.SerializeObject(result);//无错误信息，将Code设置为分类等级数据
        }
        /// <summary>
        /// 设置商品分类等级
        /// </summary>
        /// <returns>Json结果</returns>
        public string SetItemClsLevels(string Levels, string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);
            // The return value of SetItemClsLevels is not checked; the reply reports success
            // whenever validation passes and the call does not throw.
            BaseInfoServ.SetItemClsLevels(Levels);
            return JsonConvert.SerializeObject(result);
        }
        /// <summary>
        /// 获取最新品的日期
        /// </summary>
        /// <param name="PwdXX">加密登录信息</param>
        /// <returns>Json结果</returns>
        public string GetLatelyDate(string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);//判断登录是否正常
            // After validation the reply is BaseInfoServ's own result serialized directly, not a
            // ReturnRusult, so a client gets one of two JSON shapes.
            return JsonConvert.SerializeObject(BaseInfoServ.GetLatelyDate(result.Message));
        }
        /// <summary>
        /// 获取最新品的列表商品信息
        /// </summary>
        /// <param name="Year">日期</param>
        /// <param name="PwdXX">加密登录信息</param>
        /// <returns></returns>
        public string GetLatelyItemList(string Year, string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);//判断登录是否正常
            return JsonConvert.SerializeObject(BaseInfoServ.GetLatelyItemList(Year,result.Message));
        }
        /// <summary>
        /// 获取热销商品列表
        /// </summary>
        /// <param name="Page">页索引</param>
        /// <param name="PwdXX">加密登录信息</param>
        /// <returns></returns>
        public string GetHotItemList(string Page, string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);//判断登录是否正常
            return JsonConvert.SerializeObject(BaseInfoServ.GetHotItemList(Page,result.Message));
        }
        /// <summary>
        /// 设置收藏商品
        /// </summary>
        /// <param name="PwdXX">加密登录信息</param>
        /// <returns>Json结果</returns>
        public string SetSaveItemList(string ItemId,string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);//判断登录是否正常
            // A count of zero or less gives code 006 in the reused result.
            if (BaseInfoServ.SetSaveItemList(result.Message,ItemId) <= 0)
            {
                result.resultBool = false;
                result.Code = "006";
                result.resultError = "设置收藏商品错误";
            }
            return JsonConvert.SerializeObject(result);
        }
        /// <summary>
        /// 获取收藏列表
        /// </summary>
        /// <param name="PwdXX">加密登录信息</param>
        /// <returns>Json结果</returns>
        public string GetSaveItemList(string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);//判断登录是否正常
            return JsonConvert.SerializeObject(BaseInfoServ.GetSaveItemList(result.Message));
        }
        /// <summary>
        /// 取消收藏商品
        /// </summary>
        /// <param name="PwdXX">加密登录信息</param>
        /// <returns>Json结果</returns>
        public string DelSaveItemList(string ItemId,string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);//判断登录是否正常
            // A count of zero or less gives code 009.
            if (BaseInfoServ.DelSaveItemList(result.Message, ItemId) <= 0)
            {
                result.resultBool = false;
                result.Code = "009";
                result.resultError = "取消设置收藏商品错误";
            }
            return JsonConvert.SerializeObject(result);
        }
        /// <summary>
        /// 获取商品类型列表
        /// </summary>
        /// <returns>Json商品类型结果</returns>
        public string GetItemClsList(string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);
            // An empty levels setting falls back to "1" before the class list is fetched.
            string ItemClsLevels = BaseInfoServ.GetItemClsLevelsSet();
            return JsonConvert.SerializeObject(BaseInfoServ.GetItemClsList(ItemClsLevels==""?"1":ItemClsLevels));
        }
        /// <summary>
        /// 获取分类显示商品列表
        /// </summary>
        /// <param name="ItemClsId">分类显示ID</param>
        /// <param name="Page">分页号</param>
        /// <returns></returns>
        public string GetClsToItemList(string ItemClsId, string Page, string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);
            // An empty Page becomes "1"; the argument order here is class id, operator, page.
            return JsonConvert.SerializeObject(BaseInfoServ.GetClsToItemList(ItemClsId, result.Message,Page == "" ? "1" : Page));
        }
        /// <summary>
        /// 相关推荐商品图文
        /// </summary>
        /// <param name="ItemId">商品Id</param>
        /// <returns></returns>
        public string GetRequestItemList(string ItemId, string Page, string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);
            // Unlike GetClsToItemList, the operator id comes last here, after the page.
            return JsonConvert.SerializeObject(BaseInfoServ.GetRequestItemList(ItemId,Page == "" ? "1" : Page,result.Message));
        }
        /// <summary>
        /// 保存意见列表
        /// </summary>
        /// <param name="ItemList">意见内容</param>
        /// <returns></returns>

        public string SaveEnquiryRequest(string ItemList, string PwdXX)
        {
            string key = "";
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);
            // ItemList is split on '|' into entries, and a null ItemList throws here; on failure
            // the out key text becomes resultError with code 007.
            if (!BaseInfoServ.SaveEnquiryRequest(ItemList.Split('|').ToList(), result.Message,out key))
            {
                result.resultBool = false;
                result.Code = "007";
                result.resultError = key;
            }
            return JsonConvert.SerializeObject(result);
        }
        /// <summary>
        /// 获取送货列表
        /// </summary>
        /// <param name="Id">送货验收单或补货单</param>
        /// <returns></returns>
        public string GetDelivery(string Id, string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);
            // The operator id is passed first, then the delivery Id.
            return JsonConvert.SerializeObject(BaseInfoServ.GetDelivery(result.Message, Id));
        }
        /// <summary>
        /// 获取送货明细
        /// </summary>
        /// <param name="Id">送货验收单或补货单</param>
        /// <returns></returns>
        public string GetDeliveryEntry(string Id, string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);
            return JsonConvert.SerializeObject(BaseInfoServ.GetDeliveryEntry(result.Message, Id));
        }
        /// <summary>
        /// 保存送货收货验收单
        /// </summary>
        /// <param name="ItemList">送货验收单或补货单</param>
        /// <returns></returns>
        public string SaveDeliveryReceiving(string ItemList,string VoucherId, string PwdXX)
        {
            ReturnRusult result = LoginOnValidate(PwdXX);
            if (!result.resultBool) return JsonConvert.SerializeObject(result);
            // ItemList is split on '|' as in SaveEnquiryRequest; a false result gives code 008
            // with a fixed message.
            if (!BaseInfoServ.SaveDeliveryReceiving(ItemList.Split('|').ToList(), result.Message, VoucherId))
            {
                result.resultBool = false;
                result.Code = "008";
                result.resultError = "收货保存审核错误";
            }
            return JsonConvert.SerializeObject(result);
        }
    }
}
