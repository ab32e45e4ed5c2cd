/*
 * Web API controller for a tree page that edits operator authorization records. ExecSaveOper gates
 * saving on an authorization-count check when MAC validation is turned off. It then decides
 * between "saved" and "added" messages from a lookup taken before
 * SysMacAddrSettingBiz.SaveMacAddrByOper persists the change. ExecDeletOper decodes the key and
 * calls the same save method with validation flag "1".
 */
#region


using System;
using System.Web.Http;
using BelneFen;
using TellaVan.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Auth;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
using log4net;

#endregion

namespace PelmeRa.Web.Controllers.Sys
{
	public class SysOperatorController : TreePageController<PelmeRa.Model.Operator>
	{
        protected override string GetFuncId()
        {
            return "1215";
        }

        protected override object OnLoadPage(PelmeRa.Model.Operator entity)
        {
            // Approval is switched off on the shared Power object for this page, and no extra page
            // data is returned.
            Power.CanApprove = false;
            return new {};
        }

        protected override void OnLoadEntity(PelmeRa.Model.Operator entity)
        {
        }

        protected override void OnNewEntity(PelmeRa.Model.Operator entity)
        {
        }

        protected override void OnSaveEntity(PelmeRa.Model.Operator entity)
        {
        }

        protected override ObjResult OnValidate(PelmeRa.Model.Operator entity)
        {
            // Status starts at 0, so an early return reports failure; it becomes 1 only after
            // every check passes.
            ObjResult msg = new ObjResult();
            msg.Status = 0;

            // A null memo passes, and so does one of exactly 50 UTF-16 characters; 51 fails.
            if (entity.AuthMemo != null && entity.AuthMemo.Length > 50)
            {
                msg.Msg = "备注长度不能大于25汉字！";
                return msg;
            }

            msg.Status = 1;
            return msg;
        }
        [HttpPost]
        public ObjResult ExecSaveOper(dynamic obj)
        {
            ObjResult result = new ObjResult();
            string _id = obj.Id;
            string _validateMac = obj.RequireValidateMacAddr;
            string _authMemo = obj.AuthMemo;
            // A null or empty memo is stored as "".
            _authMemo = string.IsNullOrEmpty(_authMemo) ? "" : _authMemo;
            string _authBelong = obj.AuthBelongBranchId;
            // The authorization count is checked only when the flag is exactly "0"; any other
            // value goes straight to saving.
            if (_validateMac == "0")
            {
                AuthUtil.GetSrvSpy("");
                var auths = AuthUtil.GetAuthListAnalysis(null);
                auths.GetAuthCount();
                if (auths.GetAuthType() != AuthType.None)
                {
                    var authCount = auths.ValidateAuthCount(0, _id, _authBelong);
                    var co = SysMacAddrBiz.Proxy.GetApprovedMacCount();
                    SysMacAddrBiz.Proxy.GetWhiteListOperatorCount();

                    var ope=OperatorBiz.Proxy.Load(_id);
                    // A failed count check returns Code "0" with the validator's message, and
                    // nothing is saved.
                    if (!authCount.IsValid)
                    {
                        result.Msg = authCount.Msg;
                        result.Code = "0";
                        return result;
                    }
                    
                }
            }
            if (!string.IsNullOrEmpty(_id))
            {
                // The count is read before the save, so it reflects the prior state: an active,
                // MAC-exempt row gives 1 and the "saved" message, otherwise 0 and "added". Single
                // quotes in the id are doubled for the SQL literal.
                int count = OperatorBiz.Proxy.ListByParams(new EntityParams { SqlFilter = " a.id='" + _id.Replace("'", "''") + "' and  a.Status=1  and  a.RequireValidateMacAddr='0'" }).Count;
                SysMacAddrSettingBiz.Proxy.SaveMacAddrByOper("", _validateMac, _id, _authBelong, _authMemo);
                if (count > 0)
                {
                    result.Msg = "授权用户保存成功";
                }
                else
                {
                    result.Msg = "授权用户新增成功";
                }
                result.Code = "1";
                return result;
            }
            
            
            // With an empty id, Msg and Code are left unset.
            return result;
        }
        [HttpGet]
        public ObjResult ExecDeletOper(string id)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            string _operId = "";
            string _macId = "";
            // The incoming id is encoded and is decoded to the operator key first.
            _operId = BaseUtil.DecodeKeyAsStr(id);
            bool isAllowDelByMac = false;
            // The flag is true only when both totals are zero, and it changes only the returned
            // message.
            if (SysMacAddrSettingBiz.Proxy.GetTotalNotInIds(_operId) == 0 && SysMacAddrBiz.Proxy.GetTotalNotInIds("0") == 0)
            {
                isAllowDelByMac = true;
            }
            SysMacAddrSettingBiz.Proxy.SaveMacAddrByOper(_macId, "1", _operId, "", "");
            string msg = isAllowDelByMac ? "删除成功,删除该授权将无法登录系统。": "删除成功。";
            result.Msg = msg;
            // Status is 1 on every path through this method.
            result.Status = 1;
            return result;
        }
	}
}
