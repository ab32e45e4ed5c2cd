/*
 * Runs multi-stage approval of sheets for the session user. The first two characters of a sheet
 * id, upper-cased, pick the approval template, and GetBranchAndStage reads the sheet's branch and
 * stored stage. Save chains the other methods: it checks that the user may approve the next stage
 * and rebuilds the approval model. It then rejects stale stage numbers, records an agree, reject
 * or roll-back entry and moves the sheet's stored stage. CheckUseMultiApproveMode and
 * GetApprvoveModel also serve the page directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using PelmeRa.Model;
using PelmeRa.Bll;
using ZalvoRa.Core;
using PelmeRa.Web.Models;
using GalvaVio.Web;

namespace PelmeRa.Web.Controllers.Page
{

    /// <summary>
    /// 加强单据流程管理
    /// </summary>
    [SessionFilter]
    [RequestAuthorize]
    public class MultiApproveController : System.Web.Http.ApiController
    {
        //判断页面上某张单据是否在当前流程可以审核。
        public bool SheetIfCanApproveInFlow(string sheetId)
        {
            string reqUser = Sess.User.ID;
            // Ids of two characters or fewer give an empty prefix, so the method returns false
            // without any lookup; "AB0001" gives "AB".
            string memoId = BaseUtil.VarToStr(sheetId).Length > 2 ? BaseUtil.VarToStr(sheetId).ToUpper().Substring(0, 2) : "";
            if (reqUser.IsEmpty() || memoId.IsEmpty()) return false;

            string branchId = "";
            string mainSheetId = "";
            int stageId = 0;
            DataBiz<MiscBiz>.Proxy.GetBranchAndStage(sheetId, ref branchId, ref stageId, ref mainSheetId);

            // Permission is checked for the stage after the stored one, so a sheet stored at stage
            // 2 asks whether the user may approve stage 3.
            return MultipleApproveTemplateBiz.Proxy.IfCanApproveInFlow(reqUser, memoId, branchId, stageId + 1);
        }

        //获取审核模板模型
        [System.Web.Http.HttpPost]
        public MultiApprove GetApprvoveModel(string sheetId)
        {
            MultiApprove Model = new MultiApprove();
            int currStageId = 0, stageId;
            string memoId = sheetId.Substring(0, 2).ToUpper();
            string branchId = "";
            string mainSheetId = "";
            DataBiz<MiscBiz>.Proxy.GetBranchAndStage(sheetId, ref branchId, ref currStageId, ref mainSheetId);
            int MaxStageId = MultipleApproveTemplateBiz.Proxy.GetMaxStageIdOfSheet(sheetId, branchId);
            // The next stage comes from the branch's template order, not simply currStageId + 1.
            stageId = MultipleApproveTemplateBiz.Proxy.GetNextStageId(branchId, sheetId, currStageId);
            // Clamping means that at the final stage the target equals MaxStageId, for example max
            // 3 and next 4 give 3. Save relies on StageId == MaxStageId to detect the final
            // approval.
            if (stageId > MaxStageId) stageId = MaxStageId;//已经是最后一  stageId就等于最大值
            Model.CurrStageId = currStageId;
            Model.StageId = stageId;
            Model.MaxStageId = MaxStageId;
            Model.BranchId = branchId;

            EntityParams ep = new EntityParams();
            // History holds every flow record stored for this sheet, whatever its stage.
            ep.SqlFilter = "SheetId=" + SqlUtil.GetSQLValue(sheetId);
            List<MultiStageApproveFlow> lst = MultiStageApproveFlowBiz.Proxy.ListByParams(ep);
            Model.HistoryDetails = lst;
            return Model;
        }

        //切换审核模式
        [System.Web.Http.HttpPost]
        public bool CheckUseMultiApproveMode(string sheetId)
        {
            if (sheetId.Length < 14)
            {
                return false;
            }

            int seqNo;
            // The last 9 characters must parse as an int, so an id of at least 14 characters
            // ending in "000000123" passes.
            if (!int.TryParse(sheetId.Substring(sheetId.Length - 9, 9), out seqNo))
            {
                return false;
            }


            if (sheetId.IsEmpty() || BaseUtil.VarToStr(sheetId).Length < 2)
            {
                return false;
            }

            string branchId = "";
            string mainSheetId = "";
            int stageId = 0;
            DataBiz<MiscBiz>.Proxy.GetBranchAndStage(sheetId, ref branchId, ref stageId, ref mainSheetId);

            // A positive stored stage means the sheet is already in the staged flow, so the
            // template lookup is skipped.
            if (stageId > 0)
            {
                return true;
            }


            string memoId = sheetId.Substring(0, 2).ToUpper();

            // A sheet not yet staged uses the mode only if a template exists for its prefix and
            // branch.
            if (MultipleApproveTemplateBiz.Proxy.GetTemplateIdOfSheet(memoId, branchId).IsEmpty())
            {
                return false;
            }
            return true;
        }




        /// <summary>
        /// Returns true only when the stored stage lies in [currStageId, stageId): stored 1,
        /// current 1 and target 2 pass, but once another user moves it to 2 it fails.
        /// Convert.ToInt32 gives 0 for null and throws on non-numeric text.
        /// </summary>
        protected bool CanOpr(string sheetId, string stageId, string currStageId)
        {
            string branchId = null;
            int stage = 0;
            string mainSheetId = "";
            DataBiz<MiscBiz>.Proxy.GetBranchAndStage(sheetId, ref branchId, ref stage, ref mainSheetId);

            if (stage >= Convert.ToInt32(stageId))
            {
                return false;
            }
            else if (stage < Convert.ToInt32(currStageId))
            {
                return false;
            }
            return true;
        }




        /// <summary>
        /// obj is read dynamically and must carry ApproveFunc, ApproveMemo, sheetId, StageId,
        /// CurrStageId and BranchId.
        /// </summary>
        public ObjResult Save(object obj)
        {

            ObjResult result = new ObjResult();

            dynamic data = obj;

            var approveFunc = data.ApproveFunc;

            string approveMemo = data.ApproveMemo;//附言
            string sheetId = data.sheetId;//单据号
            if (!SheetIfCanApproveInFlow(sheetId))
            {
                result.Msg = "您没有权限审核此单据。";
                return result;
            }
            // The model is rebuilt from stored data, so the StageId sent by the client can be
            // compared with the stage the server computes.
            MultiApprove model = GetApprvoveModel(sheetId);
            string MaxStageId = model.MaxStageId.ToString();
            string StageId = data.StageId;
            string CurrStageId = data.CurrStageId;

            if (!CanOpr(sheetId, StageId, CurrStageId))
            {
                result.Msg = "已经有人在这个层级上审核。";
                return result;
            }
            // This second guard catches a client that sent a stage other than the computed next
            // stage, even when CanOpr passed.
            if (BaseUtil.VarToInt(StageId) != model.StageId)
            {
                result.Msg = "已经有人在这个层级上审核。";
                return result;
            }

            //判断字符长度
            if (!string.IsNullOrEmpty(approveMemo) && !WebUI.LenValidate(approveMemo, 100))
            {
                result.Msg = "附言长度不能超过100位字符（50个汉字）。";
                return result;
            }

            // ApproveFunc "1" agrees and "0" rejects; any other value rolls back and is stored as
            // "2".
            if (approveFunc == "1")//同意
            {
                MultiStageApproveFlow flow = new MultiStageApproveFlow();
                flow.ApproveDate = DateTime.Now;
                flow.ApproveMemo = BaseUtil.VarToStr(approveMemo).IsEmpty() ? "同意" : BaseUtil.VarToStr(approveMemo);
                flow.ApproveOper = Sess.User.ID;
                flow.ApproveFunc = "1";
                flow.SheetId = BaseUtil.VarToStr(sheetId);
                flow.StageId = BaseUtil.VarToStr(data.StageId);
                flow.BranchId = BaseUtil.VarToStr(data.BranchId);

                //如果相等啊 就是冻结
                if (BaseUtil.VarToInt(MaxStageId) == BaseUtil.VarToInt(StageId))
                {
                    result.Code = "200";
                    DataBiz<MiscBiz>.Proxy.SetSheetStageId(flow, flow.SheetId, -1);
                }
                else
                {
                    result.Code = "100";
                    DataBiz<MiscBiz>.Proxy.SetSheetStageId(flow, flow.SheetId, BaseUtil.VarToInt(StageId));
                }
                result.Status = 1;
            }
            else if (approveFunc == "0")//拒绝
            {
                MultiStageApproveFlow flow = new MultiStageApproveFlow();
                flow.ApproveDate = DateTime.Now;
                flow.ApproveMemo = BaseUtil.VarToStr(approveMemo).IsEmpty() ? "不同意" : BaseUtil.VarToStr(approveMemo);
                flow.ApproveOper = Sess.User.ID;
                flow.ApproveFunc = "0";
                flow.SheetId = BaseUtil.VarToStr(sheetId);
                flow.StageId = BaseUtil.VarToStr(StageId);
                flow.BranchId = BaseUtil.VarToStr(data.BranchId);

                // A reject resets the sheet to stage 0, taking it out of the staged flow, and
                // returns Status 0.
                DataBiz<MiscBiz>.Proxy.SetSheetStageId(flow, flow.SheetId, 0);

                result.Code = "200";
                result.Status = 0;
            }
            else//回退
            {
                //在这个上面回退
                MultiStageApproveFlow flow = new MultiStageApproveFlow();
                flow.ApproveDate = DateTime.Now;
                flow.ApproveMemo = BaseUtil.VarToStr(approveMemo).IsEmpty() ? "回退" : BaseUtil.VarToStr(approveMemo);
                flow.ApproveOper = Sess.User.ID;
                flow.ApproveFunc = "2";
                flow.SheetId = BaseUtil.VarToStr(sheetId);
                flow.StageId = BaseUtil.VarToStr(data.StageId);
                flow.BranchId = BaseUtil.VarToStr(data.BranchId);

                // A roll-back steps back from the CurrStageId the client sent, not from the stored
                // stage.
                int stageId = BaseUtil.VarToInt(CurrStageId);

                int prevStageId = MultipleApproveTemplateBiz.Proxy.GetPrevStageId(flow.BranchId, flow.SheetId, stageId);

                // The previous stage has a floor of 0, so a lookup returning -1 stores 0.
                DataBiz<MiscBiz>.Proxy.SetSheetStageId(flow, flow.SheetId, Math.Max(prevStageId, 0));

                result.Code = "100";
                result.Status = 0;
            }
            return result;
        }
         
    }
}
