/*
 * Lets the signed-in operator view and edit their own contact details. GetInfo builds the model
 * from the session user's ID and name, then adds Mobile, Tel and Addr from the operator record
 * loaded through OperatorBiz. ExecSave checks the formats and whether the mobile number already
 * exists, then updates the record. After that it writes the new name into the "User" entry of the
 * Redis session and calls Sess.Forget with that session's ID. Each result is returned as an
 * ObjResult, whose Msg explains any rejection.
 */
using System;
using PelmeRa.Model;
using PelmeRa.Bll;
using LanteTec.Bll;
using PelmeRa.Bll.SysManagement;

using ZalvoRa.Core;
using System.Web.Http;
using PelmeRa.Web.Models;
using SessionRedis;
using PelmeRa.Web.Global;
using PelmeRa.Web.Controllers.Page;
using System.Text.RegularExpressions;

namespace PelmeRa.Web.Controllers.Sys
{
    public class UpdateOperInfoController : ListPageController
    {


        protected override string GetFuncId()
        {
            return "1216";
        }
        /// <summary>
        /// 修改用户信息模型
        /// </summary>
        public class UpdateOperInfoModel
        {
            /// <summary>
            /// 用户/操作员Id
            /// </summary>
            public string Id { get; set; }
            /// <summary>
            /// 用户/操作员id+Name
            /// </summary>
            public string IdName { get; set; }
            /// <summary>
            /// 用户昵称
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// 手机号码
            /// </summary>
            public string Mobile { get; set; }
            /// <summary>
            /// 电话 
            /// </summary>
            public string Tel { get; set; }
            /// <summary>
            /// 地址
            /// </summary>
            public string Addr { get; set; }
        }

        /// <summary>
        /// 获取修改用户信息模型
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public object GetInfo()
        {
            // IdName is built as "[ID]Name", so ID 007 with name Li gives "[007]Li"; Name comes
            // from the session, not from the loaded record.
            UpdateOperInfoModel UOIModel = new UpdateOperInfoModel { Id = Sess.User.ID, IdName = "[" + Sess.User.ID + "]" + Sess.User.Name, Name = Sess.User.Name };


            // The new Operator is replaced at once by the record loaded for the session user's ID.
            var a = new Operator();
            a = OperatorBiz.Proxy.Load(Sess.User.ID);
            UOIModel.Mobile = a.Mobile;
            UOIModel.Tel = a.Tel;
            UOIModel.Addr = a.Addr;
            return UOIModel;
        }

       
        /// <summary>
        /// 修改用户信息
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object ExecSave(UpdateOperInfoModel entity)
        {
            //实例化ObjResult对象，用来存储结果信息
            ObjResult ret = new ObjResult();
            // Mobile must be 0 to 11 digits, and null counts as empty: "" passes, while a 12-digit
            // number or one with "+" fails.
            if (!Regex.IsMatch(entity.Mobile ?? "", "^\\d{0,11}$"))
            {
                ret.Msg = "请输入真实的手机号码。";
                return ret;
            }
            // Tel may hold any characters except line breaks, up to 16 of them, so 17 characters
            // fail.
            if (!Regex.IsMatch(entity.Tel ?? "", "^.{0,16}$"))
            {
                ret.Msg = "请输入真实电话号码。";
                return ret;
            }
            // The uniqueness check runs only for a mobile number that is not blank after trimming,
            // and it passes the current user's ID along with the trimmed number.
            if (!string.IsNullOrEmpty((entity.Mobile ?? "").Trim()))
            {
                if (OperatorBiz.Proxy.IsExistsMobile(Sess.User.ID, entity.Mobile.Trim()))
                {
                    ret.Msg = "手机号码已存在,请更换。";
                    return ret;
                }
            }
            // Any exception from the update or the session steps becomes a failure message that
            // carries the exception text.
            try
            {
                //执行修改
                OperatorBiz.Proxy.UpdateInformation(Sess.User.ID, entity.Mobile, entity.Tel, entity.Addr, entity.Name);

                //修改会话数据
                SessionRedis.Session SessRedis = this.SessionExt();
                // Reading the stored "User" object, changing its Name and writing it back keeps
                // the session's name in step with the saved record.
                SessUser SessUser = SessRedis.Get<SessUser>("User");
                SessUser.Name = entity.Name.ToString();
                SessRedis.Set<SessUser>("User", SessUser);
                Sess.Forget(SessRedis.SessionId);

                Share.Log("用户", "[" + Sess.User.ID + "]" + Sess.User.Name + "资料修改成功。");
                ret.Msg = "[" + Sess.User.ID + "]" + Sess.User.Name + "用户资料修改成功。";
                // The earlier returns never set Status, so only this path marks success.
                ret.Status = 1;
                return ret;
            }
            catch (Exception ex)
            {
                ret.Msg = "用户资料修改失败:" + ex.Message;
                return ret;
            }
        }

    }
}
