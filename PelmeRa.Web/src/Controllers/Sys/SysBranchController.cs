/*
 * A tree-page controller for branch records that fills in hooks of its base class: it supplies a
 * function id, turns off approval when the page loads, starts new entities with the flag at "0",
 * and rejects memos longer than 200 characters. Two HTTP actions work outside that flow. One saves
 * the flag, owner operator and memo for an existing id, checking a licence count first when the
 * flag is "0". The other deletes by id.
 */
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System.Web;
using System.Web.Mvc;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Web.Auth;
using PelmeRa.Bll.SysManagement;
using BelneFen;
using Newtonsoft.Json;
using System.Dynamic;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Sys
{
    public class SysBranchController : TreePageController<SysBranch>
    {
        protected override string GetFuncId()
        {
            return "1215";
        }

        protected override object OnLoadPage(SysBranch entity)
        {
            // Power is inherited state, and clearing CanApprove here turns off approval for this
            // page.
            Power.CanApprove = false;
            return new SysBranchPageData();
        }
        protected override void OnLoadEntity(SysBranch entity)
        {
        }
        protected override void OnNewEntity(SysBranch entity)
        {
            entity.UnionPayFlag = "0";

        }
        protected override void OnSaveEntity(SysBranch entity)
        {
        }
        protected override ObjResult OnValidate(SysBranch entity)
        {
            ObjResult ParamObjResult = new ObjResult();
            ParamObjResult.Status = ObjResult.RetCode.Fail;
            // A memo of 201 characters returns with Status still Fail, while exactly 200 passes.
            if (entity.AuthMemo.Length > 200)
            {
                ParamObjResult.Msg = "备注长度不能大于100汉字！";
                return ParamObjResult;
            }
            ParamObjResult.Status = ObjResult.RetCode.Success;
            return ParamObjResult;
        }
        //保存银联信息
        [System.Web.Http.HttpPost]
        public ObjResult ExecSaveOper(dynamic obj)
        {
            ObjResult ret = new ObjResult();

            string id = obj.Id;
            string UnionPayFlag = obj.UnionPayFlag;
            string AuthMemo = obj.AuthMemo;

            // A null or empty memo becomes an empty string before it is saved.
            AuthMemo = string.IsNullOrEmpty(AuthMemo) ? "" : AuthMemo;
            string AuthBelongOperId = obj.AuthBelongOperId;
            if (UnionPayFlag == "0")
            {
                //分公司的授权点
                AuthUtil.GetSrvSpy("");
                int ExpirideCount = BaseUtil.VarToInt(AuthUtil.GetAuthListAnalysis(null).GetNewAuthCountString());
                int UnionPayCount = EntityBiz<SysBranchBiz, SysBranch>.Proxy.UseUnionPayCount();
                // For example, with 5 allowed and 5 used, an id that does not already use it is
                // refused, but an id that already does passes even at the limit.
                if (!EntityBiz<SysBranchBiz, SysBranch>.Proxy.existsUnionPay(id) && UnionPayCount >= ExpirideCount)
                {
                    ret.Msg = string.Format("银联授权点数目不足：允许授权点数{0}，已用授权点数{1}。", ExpirideCount, UnionPayCount);
                    // Code "0" marks a refusal, and a successful save below sets "1".
                    ret.Code = "0";
                    return ret;
                }
            }
            if (!string.IsNullOrEmpty(id))
            {
                EntityBiz<SysBranchBiz, SysBranch>.Proxy.SaveAuthUnionPay(id, UnionPayFlag, AuthBelongOperId, AuthMemo);
                ret.Code = "1";
                ret.Msg = "保存成功";
                return ret;

            }
            // An empty id that was not refused returns with neither Code nor Msg set and nothing
            // saved.
            return ret;

        }


        [System.Web.Http.HttpGet]
        public ObjResult ExecDeleteSysBranch(string id)
        {
            ObjResult result = new ObjResult { Status = ObjResult.RetCode.Fail, Msg = "" };
            // Delete's outcome is not checked, so success is reported whenever it returns without
            // throwing.
            EntityBiz<SysBranchBiz, SysBranch>.Proxy.Delete(id);
            result.Msg = "删除成功。";
            result.Status = ObjResult.RetCode.Success;
            return result;
        }
    }
}
