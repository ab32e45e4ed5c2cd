/*
 * Serves the repair-sheet pages for sheet type "RM". It builds SQL WHERE filters for the list,
 * fills in defaults for new sheets from the session user, and validates sheets before saving. On
 * first save it assigns a new sheet number. Three POST actions move a stored sheet through the
 * status flags "1", "2" and "3". Each of them loads the sheet by Id, overwrites its flag and flag
 * name, and updates it.
 */
using TellaVan.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.Retail;
using PelmeRa.Model.Retail;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using LanteTec.Bll;
using LanteTec.Model;
using GalvaVio.Web;
using ZalvoRa.Core;
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Retail
{
    /// <summary>
    /// 表单控制器-维修单，控制器统一集中管理查询列表，默认统一支持一级机构 + 二级机构查询
    /// </summary>
    public class MaintainController : SheetPageController<Maintain>
    {
        /// <summary>
        /// 单据代码
        /// </summary>
        public static string SheetType = "RM";
        /// <summary>
        /// 取得功能ID
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {
            return "0411";
        }

        /// <summary>
        /// 列表请求以外的其他请求，解析输入查询 SQL
        /// </summary>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {
            // Starting with " 1=1 " lets every later clause be appended as " AND ..." without
            // checking whether it is the first one.
            var sqlWhere = " 1=1 ";
            // 操作员对数据选择范围规则（是指他能查看操作员归属本机构）
            string snippet = " AND a.BranchId IN (SELECT branchid FROM Sys_Fn_Select_OperatorBranch('{0}')) ";
            // Single quotes in the user ID are doubled before it is formatted into the quoted SQL
            // argument, so "ab'c" becomes "ab''c". The branch restriction is added even when obj
            // is null, so a request with no criteria is still limited to the branches returned for
            // the operator.
            sqlWhere += string.Format(snippet, BaseUtil.VarToStr(Sess.User.ID).Replace("'", "''"));

            // 指定查询单据日期
            if (obj != null)
            {
                string operDateFrom = "";
                string operDateTo = "";
                // An empty string here means no bound; the date step below replaces it with a
                // default.
                operDateFrom = BaseUtil.VarToStr(obj.OperDateFrom);
                operDateTo = BaseUtil.VarToStr(obj.OperDateTo);
                //机构
                SqlUtil.AndOneOrManySql(ref sqlWhere, "a.BranchId", BaseUtil.VarToStr(obj.BranchId));

                //操作员ID
                SqlUtil.AndQSame(ref sqlWhere, "a.OperId", BaseUtil.VarToStr(obj.OperId));

                //单号
                SqlUtil.AndQDoubleLike(ref sqlWhere, "a.Id", BaseUtil.VarToStr(obj.Id));

                //自定义的查询条件
                StringBuilder strFlags = new StringBuilder();
                // A flag is added only when its field is present and true. Flags are comma-joined,
                // so PartReceiving and StopPath checked give "1,3", which is split back into
                // {"1","3"} for the IN clause.
                if (!BaseUtil.IsEmpty(obj.NotReceiving) && BaseUtil.VarToBool(obj.NotReceiving.Value))
                {
                    //未提交
                    strFlags.Append("0");
                }
                if (!BaseUtil.IsEmpty(obj.PartReceiving) && BaseUtil.VarToBool(obj.PartReceiving.Value))
                {
                    //已提交维修
                    strFlags.Append(strFlags.Length == 0 ? "1" : ",1");
                }
                if (!BaseUtil.IsEmpty(obj.Finish) && BaseUtil.VarToBool(obj.Finish.Value))
                {
                    //维修中
                    strFlags.Append(strFlags.Length == 0 ? "2" : ",2");
                }
                if (!BaseUtil.IsEmpty(obj.StopPath) && BaseUtil.VarToBool(obj.StopPath.Value))
                {
                    //维修完成
                    strFlags.Append(strFlags.Length == 0 ? "3" : ",3");
                }
                // When no box is checked, no SheetFlag clause is added and sheets of every status
                // are listed.
                if (strFlags.Length > 0)
                {
                    SqlUtil.AndIn(ref sqlWhere, "a.SheetFlag", strFlags.ToString().Split(','));
                }

                //操作日期
                DateTime minDateFrom = String.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
                // An empty start falls back to the fixed floor above, and an empty end falls back
                // to ten years after today. Only the date part is passed, as yyyy-MM-dd.
                DateTime maxDateTo = String.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);
                SqlUtil.AndQSmallDate(ref sqlWhere, "a.operDate",
                    minDateFrom.ToString("yyyy-MM-dd"),
                    maxDateTo.ToString("yyyy-MM-dd"));
            }
            return sqlWhere;
        }

        /// <summary>
        /// 查询主页的附件数据
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage()
        {
            // The user's configured query-day range becomes the initial OperDateFrom/OperDateTo,
            // the same keys OnSqlFilter reads.
            string beginDate = user.SheetQueryDaysBegin;
            string endDate = user.SheetQueryDaysEnd;
            return new
            {
                OperDateFrom = beginDate,
                OperDateTo = endDate
            };
        }

        /// <summary>
        /// 装载实体时候的操作
        /// </summary>
        /// <param name="entity">数据实体</param>
        protected override void OnNewEntity(Maintain entity)
        {
            // 操作时间
            entity.OperDate = DateTime.Now;

            // 操作员
            entity.OperBranchId = Sess.User.OrganNo;
            // Operator fields come from the session user. SheetFlag "0" below is the first status
            // offered by the list filter.
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            //单据状态
            entity.SheetFlag = "0";

            if (!String.IsNullOrEmpty(Sess.User.DefaultBranch))
            {
                // 记忆上次切换机构
                string deftOrgan = Sess.User.DefaultBranch;
                // DefaultBranch holds one encoded string, and the two decode helpers take the
                // branch Id and the branch name from it. When it is empty, the operator's own
                // branch is used.
                entity.BranchId = BaseUtil.DecodeKeyAsStr(deftOrgan);
                entity.BranchName = BaseUtil.DecodeValueAsStr(deftOrgan);
            }
            else
            {
                // 默认登录职员所在机构
                entity.BranchId = Sess.User.OperBranchId;
                entity.BranchName = Sess.User.OperBranchName;
            }
        }

        /// <summary>
        /// 提交请求时候的检查
        /// </summary>
        /// <param name="entity">数据实体</param>
        /// <returns>操作返回对象ObjReslt，通用提示框用于显示</returns>
        protected override ObjResult OnValidate(Maintain entity)
        {
            // Status 0 means rejected. Checks return at the first failure, so only one message is
            // shown, and Status becomes 1 only after every check passes.
            ObjResult res = new ObjResult { Status = 0, Msg = "" };

            // 长度检查
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                res.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return res;
            }

            if (entity.Details.Count <= 0)
            {
                // A sheet with no detail rows cannot be saved.
                res.Msg = "单据明细不能为空。";
                return res;
            }
            res.Status = 1;
            return res;
        }

        /// <summary>
        /// 保存函数
        /// </summary>
        protected override void OnSaveEntity(Maintain entity)
        {
            // 新增记录
            if (entity.IsNewEntity)
            {
                // 取得新单号
                entity.Id = MiscBiz.Proxy.GetSheetNo("RM", Sess.User.OrganNo);
                // Id and Type are set only for new entities, so saving an existing sheet keeps its
                // number.
                entity.Type = "RM";
            }
        }

        /// <summary>
        /// 发送单据--执行发送送修
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object ExecSendBegin(Maintain entity)
        {
            ObjResult res = new ObjResult();
            try
            {
                Maintain newMaintain = new Maintain();
                // Only the posted Id is used. The sheet is reloaded from storage, so other posted
                // fields are ignored, and the empty Maintain created above is discarded.
                newMaintain = MaintainBiz.Proxy.Load(entity.Id);

                //更改单据状态
                newMaintain.SheetFlag = "1";
                newMaintain.SheetFlagName = "提交维修";
                // Any exception from Load or Update is caught below. In that case Status stays at
                // its default and the message is returned instead of being thrown.
                MaintainBiz.Proxy.Update(newMaintain);
                res.Msg = "已提交维修。";
                res.Status = 1;
                return res;
            }
            catch (Exception ex)
            {
                // Callers must check Status and Msg, because failures come back as a normal
                // result.
                res.Msg = "提交失败。" + ex.Message;
                return res;
            }
        }
        /// <summary>
        /// 开始维修
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object ExecSendCancel(Maintain entity)
        {
            ObjResult res = new ObjResult();
            try
            {
                Maintain newMaintain = new Maintain();
                // The sheet is reloaded by Id and set to flag "2". The current user and time are
                // stamped as SubmitOper and SubmitDate, fields the other two actions leave alone.
                newMaintain = MaintainBiz.Proxy.Load(entity.Id);

                //更改单据状态
                newMaintain.SubmitOper = Sess.User.ID;
                newMaintain.SubmitDate = DateTime.Now;
                newMaintain.SheetFlag = "2";
                newMaintain.SheetFlagName = "维修中";
                MaintainBiz.Proxy.Update(newMaintain);
                res.Msg = "维修中。";
                res.Status = 1;
                return res;
            }
            catch (Exception ex)
            {
                // Failure text and handling are the same as in ExecSendBegin.
                res.Msg = "提交失败。" + ex.Message;
                return res;
            }
        }
        /// <summary>
        /// 维修完成
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object ExecSendComplete(Maintain entity)
        {
            ObjResult res = new ObjResult();
            try
            {
                Maintain newMaintain = new Maintain();
                newMaintain = MaintainBiz.Proxy.Load(entity.Id);

                //更改单据状态
                newMaintain.SheetFlag = "3";
                newMaintain.SheetFlagName = "维修完成";
                MaintainBiz.Proxy.Update(newMaintain);
                res.Msg = "维修完成。";
                res.Status = 1;
                return res;
            }
            catch (Exception ex)
            {
                // An error leaves the stored sheet unchanged only if the exception came before
                // Update completed.
                res.Msg = "提交失败。" + ex.Message;
                return res;
            }
        }
    }
}
