/*
 * Lets the signed-in operator change their own password. When the system value
 * System_Oper_WeakPwdCheck is "1", ExecSave first rejects weak passwords and passwords found in
 * filterPwd.txt. It then checks the old password by encrypting it with StreamUtil and comparing
 * the result with the stored value. On a match it stores the new encrypted password, updates the
 * session, and clears the first-login flag if it was set. Status is 2 after a first-login change,
 * 1 after a normal change, and 0 with a message otherwise.
 */
using System;
using System.Web;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Sys
{
    public class ChangePWController : ListPageController
    {
        #region Controller密码

        protected override string GetFuncId()
        {
            return "1207";
        }

        #endregion

        [HttpPost]
        public object ExecSave(ChangePWModel entity)
        {
            // 返回值
            ObjResult result = new ObjResult();

            // 密码检查
            if ("1" == DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Oper_WeakPwdCheck", "0"))
            {
                // Both checks are skipped when the setting is anything other than "1"; it defaults
                // to "0" when unset.
                if (StrUtil.IsWeakPwd(entity.NewPwd))
                {
                    result.Msg = "口令必须包含字母和数字且大于6位。";
                    return result;
                }

                string path = HttpContext.Current.Server.MapPath("~/") + "filterPwd.txt";
                if (StrUtil.IsFilterPwd(entity.NewPwd, path))
                {
                    result.Msg = "口令密码为常用密码已被过滤，请重新输入。";
                    return result;
                }
            }

            #region 检查完毕
            try
            {
                // 获取原始数据
                Operator eOper = OperatorBiz.Proxy.Load(Sess.User.ID);

                string psw = eOper.Password;
                // The old password is compared in encrypted form, and the stored value is trimmed
                // so trailing padding does not cause a mismatch.
                if (StreamUtil.Encrypt(entity.OldPwd, "CHANGEME") != psw.Trim())
                {
                    result.Msg = "原有密码填写不正确。";
                    return result;
                }
                string newpsw = StreamUtil.Encrypt(entity.NewPwd, "CHANGEME");

                OperatorBiz.Proxy.UpdatePsw(Sess.User.ID, newpsw);
                Share.Log("修改密码", "[" + Sess.User.ID + "]" + Sess.User.Name + "修改密码成功");
                // Updating the session keeps it in line with the stored password without a new
                // login.
                Sess.User.Psw = newpsw;
                Sess.User.LastModifyPwdDate = BaseUtil.VarToDate(System.DateTime.Now.ToShortDateString());
                if (eOper.IsFirstLoginFlag)
                {
                    OperatorBiz.Proxy.UpdateIsFirstLoginFlag(Sess.User.ID, "0");
                    // A first-login change returns Status 2 with no message, separate from the
                    // normal success of 1, and the flag is cleared so this happens only once.
                    result.Status = 2;
                    return result;
                }
                result.Msg = "密码更改成功，修改后的密码在下次登录时生效。";
                result.Status = 1;
                return result;
            }
            catch (Exception ex)
            {
                result.Msg = "更改失败，请联系系统管理员。" + ex.Message;
                return result;
            }
            #endregion
        }

        #region 自定义类
        public class ChangePWModel
        {

            public string OldPwd { get; set; }

            public string NewPwd { get; set; }

            public string ConfirmPwd { get; set; }
        }
        #endregion
    }
}
