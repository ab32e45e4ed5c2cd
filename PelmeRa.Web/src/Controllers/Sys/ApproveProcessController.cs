/*
 * Manages the stages of a multi-level approval flow for a sheet template; each stage has a
 * sequence number, an amount threshold and the roles and users who handle it. New stages take
 * their template and position from the request. Loading a stage fills its role and user id lists
 * and display names from MultipleApproveFlowOper links, and saving rewrites those links.
 * Validation keeps each stage's threshold within bounds the business layer computes from the
 * template's other stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Sys
{
    public class ApproveProcessController : ListPageController<MultipleApproveFlow>
    {

        /// <summary>
        /// Anyone who may insert or update under function 1202 also gets full insert, update and
        /// delete rights here, on top of this page's own rights.
        /// </summary>
        protected override PowerItem GetLoadPower()
        {
            PowerItem powerItem = base.GetLoadPower();

            // 添加对 1202 功能权限的判断
            PowerItem pi1202 = GetPowerItemByFuncId("1202");
            if (pi1202.CanInsert || pi1202.CanUpdate)
            {
                powerItem.CanInsert = true;
                powerItem.CanUpdate = true;
                powerItem.CanDelete = true;
            }
            return powerItem;
        }

        #region 接口方法
        #region 系统 已定义的相应操作 领导审核 便用到
        [HttpGet]
        public object GetSysSheetList(string sheetType)
        {
            ZalvoRa.Core.EntityParams entityParams = new ZalvoRa.Core.EntityParams();
            // Single quotes in sheetType are doubled before going into the SQL literal, and a null
            // sheetType becomes an empty string; only templates with a SumSql are listed.
            entityParams.SqlFilter = string.Format("SheetType = '{0}' AND SumSql IS NOT NULL ", (sheetType ?? "").Replace("'", "''"));

            return new { list = EntityBiz<SysSheetTemplateBiz, SysSheetTemplate>.Proxy.ListByParams(entityParams) };
        }
        #endregion
        #endregion
        #region 各种默认处理
        protected override void OnNewEntity(MultipleApproveFlow entity)
        {
            dynamic requestObj = ExtSessions.Request(this);
            if (entity.IsNewEntity)
            {
                entity.TemplateId = requestObj.TemplateId;
                int rtn = requestObj.SeqNum;
                // SeqNum 0 from the request means append after the last stage: with stages
                // numbered up to 3 the new one gets 4, and with none it gets 1. Any other value
                // places the stage at that number and marks it editable while the flow is in
                // progress.
                if (rtn == 0)
                {
                    int seqNum = 0;
                    var flows = MultipleApproveFlowBiz.Proxy.ListByParams(new EntityParams { SqlFilter = string.Format(" TemplateId={0} ", entity.TemplateId) });
                    if (flows.Count > 0)
                    {
                        seqNum = flows.Max(t => t.SeqNum);
                        seqNum++;
                    }
                    seqNum = seqNum == 0 ? 1 : seqNum;
                    entity.SeqNum = seqNum;
                    entity.IsEditableInProgress = false;
                }
                else
                {
                    entity.SeqNum = rtn;
                    entity.IsEditableInProgress = true;
                }
            }
        }

        protected override void OnLoadEntity(MultipleApproveFlow entity)
        {
            LoadRoleAndOper(entity.ID, entity);
        }

        private void LoadRoleAndOper(int flowId, MultipleApproveFlow entity)
        {
            //设置权限
            string RoleIds = "";
            // Flag 1 links hold role ids and Flag 0 links hold user ids; each list is sorted by
            // OperId and joined with ';', e.g. roles 7 and 3 give "3;7".
            var roleList = MultipleApproveFlowOperBiz.Proxy.ListByParams(new EntityParams { SqlFilter = string.Format("Flag=1 and FlowId={0}", flowId) });
            roleList.OrderBy(t => t.OperId).ToList().ForEach(t =>
            {
                RoleIds += t.OperId + ";";

            });
            RoleIds = RoleIds.TrimEnd(';');
            entity.RoleIds = RoleIds;

            //设置用户
            string OperIds = "";
            var operList = MultipleApproveFlowOperBiz.Proxy.ListByParams(new EntityParams { SqlFilter = string.Format("Flag=0 and FlowId={0}", flowId) });
            operList.OrderBy(t => t.OperId).ToList().ForEach(t =>
            {
                OperIds += t.OperId + ";";

            });
            OperIds = OperIds.TrimEnd(';');
            entity.OperIds = OperIds;
            //设置角色名称和用户名称 显示
            string RoleName = "";
            string sRoleIds = "";
            string sROperIds = "";
            // All links are read again to build comma-separated SQL values for the IN filters that
            // fetch role and user names.
            IList<MultipleApproveFlowOper> roleAndOperlist =
                MultipleApproveFlowOperBiz.Proxy.ListByParams(new EntityParams { SqlFilter = string.Format("FlowId={0}", flowId) });

            foreach (var flowOper in roleAndOperlist.OrderBy(t => t.OperId))
            {
                if (flowOper.Flag == 1)
                {
                    sRoleIds += SqlUtil.GetSQLValue(flowOper.OperId) + ",";
                }

                if (flowOper.Flag == 0)
                {
                    sROperIds += SqlUtil.GetSQLValue(flowOper.OperId) + ",";
                }
            }
            // Names are joined with ';' in the order the name queries return them, with single
            // quotes removed; no roles or no users leaves the matching name empty.
            if (RoleIds != "")
            {
                var roles = RoleBiz.Proxy.ListByParams(new EntityParams { SqlFilter = string.Format(" a.Id in ({0}) ", sRoleIds.TrimEnd(',')) });
                foreach (var role in roles)
                {
                    RoleName = RoleName + BaseUtil.VarToStr(role.Name).Replace("'", "") + ";";
                }
            }

            RoleName = RoleName.TrimEnd(';');
            entity.RoleName = RoleName;

            string OperName = "";
            if (sROperIds != "")
            {
                IList<Operator> operators =
                OperatorBiz.Proxy.ListByParams(new EntityParams { SqlFilter = string.Format(" a.Id in ({0}) ", sROperIds.TrimEnd(',')) });
                foreach (var oper in operators)
                {
                    OperName = OperName + BaseUtil.VarToStr(oper.Name).Replace("'", "") + ";";
                }
            }
            OperName = OperName.TrimEnd(';');
            entity.OperName = OperName;
        }

        #endregion

        #region 数据验证

        protected override ObjResult OnValidate(MultipleApproveFlow entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            if (string.IsNullOrEmpty(entity.SeqName))
            {
                result.Msg = "阶段名称不能为空！";
                return result;
            }
            // The threshold is parsed from its string form, so any value that does not print as a
            // whole number within Int32 range is rejected.
            int threasholdAmt;
            if (!Int32.TryParse(entity.ThreasholdAmt.ToString(), out threasholdAmt))
            {
                result.Msg = "审核金额额度必须为整数。";
                return result;
            }

            // A new stage passes -1 as the excluded id, an existing one passes its own ID. A
            // negative bound means none applies: with min 1000 and max 5000, an amount of 6000
            // fails with the "不能大于5000" message.
            int excludeId = entity.IsNewEntity ? -1 : entity.ID;
            int maxAmt = MultipleApproveFlowBiz.Proxy.GetMaxThreasholdAmt(Convert.ToInt32(entity.SeqNum), entity.TemplateId, excludeId);
            int minAmt = MultipleApproveFlowBiz.Proxy.GetMinThreasholdAmt(Convert.ToInt32(entity.SeqNum), entity.TemplateId, excludeId);
            string msg = "";
            if (minAmt >= 0 && minAmt > entity.ThreasholdAmt)
            {
                msg = msg + "不能小于" + minAmt;
            }

            if (maxAmt >= 0 && maxAmt < entity.ThreasholdAmt)
            {
                msg = msg + " 不能大于" + maxAmt;
            }

            if (msg != "")
            {
                result.Msg = "审核金额额度" + msg;
                return result;
            }

            // A stage needs at least one role or one user to handle it.
            if (string.IsNullOrEmpty(entity.RoleIds) && string.IsNullOrEmpty(entity.OperIds))
            {
                result.Msg = "请选择处理流程的角色或用户！";
                return result;
            }

            result.Status = 1;
            return result;
        }
        #endregion

        #region 保存后操作处理
        protected override void OnSaveEntity(MultipleApproveFlow entity)
        {
            // For an existing stage the same ID is passed as old and new flow id; a new stage has
            // no ID yet, so both are -1 and OnSaveAfter writes its links again once the ID exists.
            int oldFlowId = entity.IsNewEntity ? -1 : entity.ID;

            int newFlowId = entity.IsNewEntity ? -1 : entity.ID;
            SaveFlowOper(oldFlowId, newFlowId, entity);
            // Only a newly inserted stage with a positive number calls UpdateSeqAddOne for its
            // template and number.
            if (entity.IsNewEntity && entity.SeqNum > 0)
            {
                //更新之前阶段的阶段数大于>0则加1
                MultipleApproveFlowBiz.Proxy.UpdateSeqAddOne(entity.SeqNum, entity.TemplateId);
            }
        }

        protected override void OnSaveAfter(MultipleApproveFlow entity)
        {
            if (entity.IsNewEntity)
            {
                var t = entity;
                if (t != null)
                {
                    SaveFlowOper(-1, t.ID, entity);
                }
            }
        }

        /// <summary>
        /// Splits the ';'-joined id strings and drops empty entries, so "3;;7;" yields 3 and 7,
        /// while null strings give empty lists. Both lists go to SetFlowOperIds together with the
        /// old and new flow ids.
        /// </summary>
        private void SaveFlowOper(int oldFlowId, int newFlowId, MultipleApproveFlow entity)
        {
            var roleids = new List<string>();
            var operids = new List<string>();
            if (entity.RoleIds != null)
            {
                roleids = entity.RoleIds.Split(';').Where(t => !StrUtil.IsEmpty(t)).ToList(); ;
            }

            if (entity.OperIds != null)
            {
                operids = entity.OperIds.Split(';').Where(t => !StrUtil.IsEmpty(t)).ToList();
            }
            EntityBiz<MultipleApproveFlowOperBiz, MultipleApproveFlowOper>.Proxy.SetFlowOperIds(oldFlowId, newFlowId, roleids, operids);
        }

        #endregion


    }
}
