/*
 * Backs the points-to-balance page. GetVipInfo looks up a member, GetConvertRule returns the
 * stored conversion rule, and BatchIntegralToBanlance passes the request and that rule to VipMBiz
 * for the conversion, then logs it. The rule is read with Find by key alone, not by the user's
 * OrganNo.
 */
namespace PelmeRa.Web.Controllers.Vip
{
    using ZalvoRa.Core;
    using PelmeRa.Bll;
    using PelmeRa.Bll.Sales;
    using PelmeRa.Bll.Vip;
    using PelmeRa.Model;
    using PelmeRa.Model.SysManagement;
    using PelmeRa.Web.Controllers.Page;
    using PelmeRa.Web.Models;
    using Newtonsoft.Json;
    using System.Web;
    using System.Web.Http;

    public class IntegralToBanlanceController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "0640";
        }

        /// <summary>
        /// 根据会员号查询会员信息
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        [HttpGet]
        public VipM GetVipInfo(string vipId)
        {
            return VipMBiz.Proxy.Find(vipId);
        }

        /// <summary>
        /// 储值规则
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public object GetConvertRule()
        {
            SysSetting model = SysSettingBiz.Proxy.Find("Vip_Intergral_ToBalance");
            if (model != null)
            {
                return new
                {
                    rule = model.Value
                };
            }

            // With no stored rule the client gets null rather than an object with an empty rule.
            return null;
        }

        /// <summary>
        /// 批量转储值处理
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult BatchIntegralToBanlance(PelmeRa.Web.Models.Vip.IntegralToBanlanceModel model)
        {
            ObjResult result = new ObjResult() { Status = 0 };

            // Stays empty when the rule setting is missing, and is then passed on to the transfer
            // call as it is.
            string integralRule = "";
            SysSetting model1 = SysSettingBiz.Proxy.Find("Vip_Intergral_ToBalance");
            if (model1 != null)
            {
                integralRule = model1.Value;
            }

            var finalModel = VipMBiz.Proxy.Transfer_VipCard_IntergralToAmt(model.VipId, model.UseIntegral, model.ToMoney, model.IntegralType.ToString(), integralRule, Sess.User.ID, Sess.User.OperBranchId, null);
            // A null or empty result counts as failure, and nothing is logged.
            if (finalModel == null || finalModel.Count == 0)
            {
                result.Msg = "积分转储值失败！";
                return result;
            }

            // The log remark depends on IntegralType: 1 picks one wording, and every other value
            // picks the other.
            string remark = model.IntegralType == 1 ? "积分不足时，全部转为储值" : "积分不足时，不参与本次转储";
            //记录日志： 保存成功
            Share.LogAction("积分转储值", string.Format("批量积分转储值，使用积分-{0}；{1}。会员号：{2}", model.UseIntegral, remark, model.VipId), "", "");

            result.Status = 1;
            // The rows returned by the transfer call go back to the client as Data.
            result.Data = finalModel;

            return result;
        }
    }
}
