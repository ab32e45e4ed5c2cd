/*
 * Handles three posted actions on a member card, each finding the member by card number through
 * VipMBiz.Proxy.GetVipInfo: a lookup that fills the card model for display, a password change and
 * a password clear. Each action returns an anonymous object holding an ObjResult, and the lookup
 * also sends the model back as data. Successful changes are written to the operation log through
 * Share.Log.
 */
using System;
using System.Web;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
namespace PelmeRa.Web.Controllers.Vip
{
    public class VipChangePWController : ListPageController
    {
        protected override string GetFuncId()
        {
            return "0619";
        }

        #region 更改卡密码
        [HttpPost]
        public object ChangeIOId(VipCardModel cardModel)
        {
            ObjResult result = new ObjResult
            {
                Status = 0,
                Msg = ""
            };
            string o = cardModel.IOId;
            if (o == "")
            {
                result.Msg = "请输入会员卡号！";
                return new{result,data= cardModel};
            }
            VipM vip = new VipM();
            vip = VipMBiz.Proxy.GetVipInfo(o, false);
            if (string.IsNullOrEmpty(vip.Id))
            {
                result.Msg = "此会员卡号不存在！";
                return new { result, data = cardModel };
            }
            // An unset EndDate is DateTime's default, which formats as 0001-01-01, so such cards
            // never expire; otherwise an end date before now rejects the card.
            if (vip.EndDate.ToString("yyyy-MM-dd") != "0001-01-01")
            {
                if (vip.EndDate < DateTime.Now)
                {
                    result.Msg = "此储值卡已过期。";
                    return new { result, data = cardModel };
                }
            }
            cardModel.VipId = vip.Id;
            cardModel.VipName = vip.Name;
            cardModel.Mobile = vip.Mobile;
            // Amounts go out as strings with two decimals, so a balance of 12.5 becomes "12.50".
            cardModel.Balance = vip.Balance.ToString("f2");
            cardModel.Integral = vip.Integral.ToString("f2");
            cardModel.VipClsName = vip.VipClsName;
            cardModel.CardFlagName = vip.CardFlagName;
            cardModel.VipState = vip.StatusName;
            // Nulled so the returned model carries no password value back to the client.
            cardModel.Password = null;
            result.Status = 1;
            return new { result, data = cardModel };
        }

        [HttpPost]
        public object SaveVipCardPwd(VipCardModel entity)
        {
            string cardid = entity.IOId;
            VipM vip = new VipM();
            vip = VipMBiz.Proxy.GetVipInfo(cardid, false);
            ObjResult result = new ObjResult
            {
                Status = 1,
                Msg = ""
            };
            if (cardid == "")
            {
                result.Msg = "请输入会员卡号！";
            }
            else if (string.IsNullOrEmpty(entity.OldPwd)
                ? !string.IsNullOrEmpty(vip.Password)
                : StreamUtil.Encrypt(entity.OldPwd, "12345679") != vip.Password)
            {
                result.Msg = "原有密码填写不正确！";
            }
            else if (entity.NewPwd == "")
            {
                result.Msg = "请输入新设密码！";
            }
            else if (entity.ConfirmPwd != entity.NewPwd)
            {
                result.Msg = "确认密码和新设密码不符。";
            }
            else
            {
                // Stored encrypted with the same key the old-password check uses, so the next
                // change compares correctly.
                VipMBiz.Proxy.UpdatePsw(vip.Id, StreamUtil.Encrypt(entity.NewPwd, "12345679"));
                Share.Log("修改密码", "会员[" + vip.Id + "]" + vip.Name + "修改密码成功");
                result.Msg = "修改密码成功！";
                result.Status = 0;
                entity.NewPwd = "";
                entity.OldPwd = "";
                entity.ConfirmPwd = "";
            }
            return new { result};
        }

        #region 清除密码
        [HttpPost]
        public object ClearVipPassWord(VipCardModel entity)
        {
            ObjResult result = new ObjResult
            {
                Status = 0,
                Msg = ""
            };

            if (entity.IOId == "")
            {
                result.Msg = "请输入会员卡号！";
            }
            else
            {
                VipM vip = new VipM();
                vip = VipMBiz.Proxy.GetVipInfo(entity.IOId, false);
                VipMBiz.Proxy.ClearPsw(vip.Id);
                Share.Log("修改密码", "会员[" + vip.Id + "]" + vip.Name + "清除密码成功");
                result.Status = 1;
                result.Msg = "清除会员密码成功！";
            }
            return new {result};
        }
        #endregion

        #region 实体
        public class VipCardModel
        {
            public string IOId { get; set; }

            public string OldPwd { get; set; }

            public string NewPwd { get; set; }

            public string ConfirmPwd { get; set; }

            public string Password { get; set; }

            public string VipId { get; set; }

            public string VipClsName { get; set; }

            public string CardFlagName { get; set; }

            public string VipState { get; set; }

            public string VipName { get; set; }

            public string Mobile { get; set; }

            public string Integral { get; set; }

            public string Balance { get; set; }
        }
        #endregion

        #endregion
    }
}
