/*
 * Manages multi-step approval templates, each tied to one sheet type and scoped to all of the
 * operator's branches or to a chosen list of branches. A tree of sheet templates drives the list,
 * and tree and search filters become SQL fragments for the base page controller. Validation keeps
 * branch scopes from overlapping between templates of the same sheet type. A new template gets a
 * temporary time-based ID that is kept in session, so its approval flows can be added before it is
 * saved. After the save, OnSaveAfter rewrites the branch scope and moves those flows from the
 * temporary ID to the template's real ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using BelneFen;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalvoRa.Core;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Web.Models;
using GalvaVio.Web;

namespace PelmeRa.Web.Controllers.Sys
{
    public class MultipleApproveSettingController : TreePageController<MultipleApproveTemplate>
    {
        #region OVERRIDE

        protected override string GetFuncId()
        {
            return "1202";
        }

        /// <summary>
        /// 判断是否那有人在审核中
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public bool IsAnySheetInApproveOfSheeType(string sheetType)
        {
            // Brackets are stripped from the incoming sheet type with StrUtil.DelBracket before
            // MiscBiz is asked whether any sheet of that type is still in approval.
            return DataBiz<MiscBiz>.Proxy.AnySheetInApproveOfSheeType(StrUtil.DelBracket(sheetType));
        }

        public override DataTable GetTreeData(object obj)
        {
            return EntityBiz<SysSheetTemplateBiz, SysSheetTemplate>.Proxy.ListForTree("");
        }

        /// <summary>
        /// Which filter is built depends on the node id's length. Two characters select a module,
        /// four or more select one sheet type, and any other length (0, 1 or 3) falls through to
        /// the root case.
        /// </summary>
        public override DataTable GetTreeData(string id)
        {
            string sheetTypeIn = "";
            string filter = "";
            if (id.Length == 2)//获取指定模块下所有单据类型需要转换成IN过滤的形式
            {
                DataTable m = EntityBiz<SysSheetTemplateBiz, SysSheetTemplate>.Proxy.ListModule(id);
                if (m.Rows.Count > 0)
                {
                    for (int i = 0; i < m.Rows.Count; i++)
                    {
                        sheetTypeIn += "'" + m.Rows[i]["SheetType"].ToString() + "',";
                    }
                    sheetTypeIn = sheetTypeIn.Substring(0, sheetTypeIn.Length - 1);
                }
                filter = string.Format(" and SysSheetTemplate.SheetType in({0})", sheetTypeIn);
            }
            else if (id.Length >= 4)
            {
                // For a deeper node, ListTypeId turns the node id into a single sheet type, which
                // is compared through GetSQLValue.
                sheetTypeIn = EntityBiz<SysSheetTemplateBiz, SysSheetTemplate>.Proxy.ListTypeId(id);
                filter = string.Format(" and a.SheetType={0}", sheetTypeIn.GetSQLValue());
            }
            else//根节点
            {
                filter = " and 1=1 ";
            }
            return EntityBiz<SysSheetTemplateBiz, SysSheetTemplate>.Proxy.ListForTree(filter);
        }

        /// <summary>
        /// Only an "Id" key contributes; if several appear, the last one wins, and without one the
        /// filter stays empty. The node id is matched as a sheet type, or as a module whose sheet
        /// types have an audit function caption and are not in the excluded list.
        /// </summary>
        protected override string OnTreeFilter(dynamic obj)
        {
            string filter = "";
            foreach (var param in (JObject)obj)
            {
                if (param.Key == "Id")
                {
                    filter = " and  (a.SheetType=" + param.Value.GetSQLValue();
                    //如果单据类型模板没有启用，则查询该模块下启用的单据类型
                    filter += @" or a.SheetType in (select  n.SheetType  from SysFunc m,SysSheetTemplate n where
                          m.Name=n.SheetName and FuncCaption like '%审核%' and n.SheetType
                          not in( 'VR','PT','RA','RT','DA','RM','ZP','HT','PH','PC','YP') and m.ModuleId=" + param.Value.GetSQLValue() + "))";
                }
            }
            return filter;
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // The filter starts from " 1=1 " so that each condition SqlUtil.AndQDoubleLike appends
            // can simply be joined to it; fields that are null or empty add nothing.
            string returnFilter = " 1=1 ";
            if (obj.BranchNames != null && obj.BranchNames.Value != "")
                SqlUtil.AndQDoubleLike(ref returnFilter, "c.BranchNames", BaseUtil.VarToStr(obj.BranchNames.Value));
            if (obj.SheetTypeName != null && obj.SheetTypeName.Value != "")
                SqlUtil.AndQDoubleLike(ref returnFilter, "b.SheetName", BaseUtil.VarToStr(obj.SheetTypeName.Value));
            if (obj.Title != null && obj.Title.Value != "")
                SqlUtil.AndQDoubleLike(ref returnFilter, "a.Title", BaseUtil.VarToStr(obj.Title.Value));
            if (obj.StatusFlag != null && obj.StatusFlag.Value != "")
                SqlUtil.AndQDoubleLike(ref returnFilter, "a.StatusFlag", BaseUtil.VarToStr(obj.StatusFlag.Value));
            return returnFilter.ToString();
        }

        protected override object OnLoadPage(MultipleApproveTemplate entity)
        {
            // Loading a page returns the template's approval flows in the { rows } shape built by
            // OnLoadingMulApproFlowList.
            return OnLoadingMulApproFlowList(entity, "");
        }

        protected override ObjResult OnValidate(MultipleApproveTemplate entity)
        {
            // Status stays 0 on every early return, each of which carries one message. Only when
            // every check passes is it set to 1.
            ObjResult result = new ObjResult();
            result.Status = 0;

            // When editing, the template's own row is excluded so it does not clash with itself.
            var filter = entity.IsNewEntity ? "" : "and a.Id<>" + entity.ID;
            EntityBiz<MultipleApproveTemplateBiz, MultipleApproveTemplate> bll = EntityBiz<MultipleApproveTemplateBiz, MultipleApproveTemplate>.Proxy;
            // This finds any other active template (StatusFlag '1') of the same sheet type that
            // covers all branches (ScopeFlag '0'). It rejects the entity no matter which scope the
            // entity itself uses.
            EntityParams param = new EntityParams
            {
                SqlFilter = string.Format(" a.SheetType={0} and ScopeFlag='0' and StatusFlag='1' {1} ", entity.SheetType.GetSQLValue(), filter)
            };
            var currentTemplates = bll.ListByParams(param);
            if (currentTemplates.Count > 0)
            {
                result.Msg = "其他同类模板适用范围已经选择全部机构有效，请修改后再试！";
                return result;
            }

            // These are the branch ids LoadIncluedBranchIds returns for this template ID and sheet
            // type; the overlap check below compares them with the branches this save would cover.
            var existingBranchIds = EntityBiz<MultipleApproveTemplateBiz, MultipleApproveTemplate>.Proxy
                    .LoadIncluedBranchIds(entity.ID.ToString(), entity.SheetType);
            List<string> selectedBranchIds = new List<string>();
            // Scope "0" means every branch granted to the current user in OperatorBranchGrant. Any
            // other scope takes the ';'-separated BranchIds and drops empty pieces, so "B01;;B02;"
            // gives B01 and B02.
            if (entity.ScopeFlag == "0")
            {
                EntityParams pa = new EntityParams
                {
                    SqlFilter = string.Format(" a.id in (SELECT BranchId FROM OperatorBranchGrant WHERE OperId = {0}) ", Sess.User.ID.GetSQLValue())
                };

                selectedBranchIds = EntityBiz<BranchBiz, Branch>.Proxy.ListByParams(pa).Select(x => x.Id).ToList();
            }
            else
            {
                selectedBranchIds = entity.BranchIds.Split(';').Where(t => !StrUtil.IsEmpty(t)).ToList();
            }
            var duplicatedBranchIds = existingBranchIds.Intersect(selectedBranchIds).ToList();

            if (duplicatedBranchIds.Count > 0)
            {
                // Each clashing branch is listed as "[id]name", comma-joined, for example
                // "[B01]North,[B02]South".
                IEnumerable<Branch> duplicateBranches = EntityBiz<BranchBiz, Branch>.Proxy.ListAll().Where(t => duplicatedBranchIds.Contains(t.Id));

                string joinedBranchNames = "";
                duplicateBranches.ToList().ForEach(t =>
                {
                    joinedBranchNames += $"[{t.Id}]{t.Name},";
                });

                result.Msg = string.Format("如下门店在其他同类模板中已生效，请修改后再试：{0}。", joinedBranchNames.Trim(','));
                return result;
            }

            if (string.IsNullOrEmpty(entity.SheetType))
            {
                result.Msg = "请选择单据类型！";
                return result;
            }
            if (string.IsNullOrEmpty(entity.Title))
            {
                result.Msg = "请输入模板名称！";
                return result;
            }

            // A template must already have at least one approval flow. For a new template,
            // entity.ID is still the temporary ID from OnNewEntity, so flows added before saving
            // are counted here.
            if (EntityBiz<MultipleApproveFlowBiz, MultipleApproveFlow>.Proxy
                .ListByParams(new EntityParams { SqlFilter = string.Format(" TemplateId={0} ", entity.ID) }).Count == 0)
            {
                result.Msg = "请添加该模板的审核流程！";
                return result;
            }
            if (!WebUI.LenValidate(entity.Remark, 200))
            {
                result.Msg = "备注长度不能超过200位字符（100个汉字）。";
                return result;
            }
            if (entity.ScopeFlag == "1" && string.IsNullOrEmpty(entity.BranchIds))
            {
                result.Msg = "请选择该模板指定机构的机构！";
                return result;
            }

            result.Status = 1;
            return result;
        }

        protected override void OnLoadEntity(MultipleApproveTemplate entity)
        {
            // A template that covers all branches shows no branch list, so both display fields are
            // blanked.
            if (entity.ScopeFlag == "0")
            {
                entity.BranchIds = "";
                entity.BranchNames = "";
            }
            else
            {
                //将门店ID按先后顺序排序
                var ls = EntityBiz<MultipleApproveBranchBiz, MultipleApproveBranch>.Proxy
                                               .ListByParams(new EntityParams { SqlFilter = string.Format("TemplateId={0}", entity.ID) })
                                               .OrderBy(t => t.BranchId);
                // Ids collects the bare branch ids joined by ';' for the editor. strSelectNos
                // collects the same ids as quoted SQL values for the IN query that looks up names.
                // If the template has no branch rows, BranchNames keeps whatever value it had.
                string Ids = "";
                string strSelectNos = "";
                foreach (MultipleApproveBranch b in ls)
                {
                    Ids = Ids + b.BranchId.Replace("'", "") + ";";
                    strSelectNos = strSelectNos + b.BranchId.GetSQLValue() + ",";
                }
                entity.BranchIds = Ids.TrimEnd(';');
                string Name = "";
                if (!string.IsNullOrEmpty(strSelectNos))
                {
                    foreach (Branch b in EntityBiz<BranchBiz, Branch>.Proxy.ListByParams(new EntityParams
                    {
                        SqlFilter = string.Format(" a.Id in ({0}) ", strSelectNos.TrimEnd(','))
                    }))
                    {
                        // Single quotes are removed from branch names, and the names are joined by
                        // ';' in the order the Branch query returns them.
                        Name = Name + b.Name.VarToStr().Replace("'", "") + ";";
                    }
                    entity.BranchNames = Name.TrimEnd(';');
                }
            }
        }

        protected override void OnNewEntity(MultipleApproveTemplate entity)
        {
            if (entity.IsNewEntity)
            {
                // New templates default to covering all branches and to active.
                entity.ScopeFlag = "0";
                entity.StatusFlag = true;
                // When the request names a sheet type, the template is prefilled with it and with
                // that sheet template's name.
                string sheetType = this.Request().SheetType;//如果有指定单据类型，则这里是新建
                if (sheetType != null)
                {
                    entity.SheetType = sheetType;
                    var sheetTemplate = EntityBiz<SysSheetTemplateBiz, SysSheetTemplate>.Proxy.Load(sheetType);
                    entity.SheetTypeName = sheetTemplate.SheetName;
                }
                // The time-based ID is put both in session and on the entity. Flows created before
                // the first save hang off it, and OnSaveAfter reads it back to reattach them.
                var oldTemplateId = OldTemplateId;
                this.SessionExt().Set<object>("OldTemplateId", oldTemplateId);
                entity.ID = Convert.ToInt32(oldTemplateId);
            }
        }

        protected override void OnSaveEntity(MultipleApproveTemplate entity)
        {
            if (entity.IsNewEntity)
            {
                // The temporary time-based ID set in OnNewEntity is cleared before a new template
                // is saved.
                entity.ID = 0;
            }
        }

        protected override void OnSaveAfter(MultipleApproveTemplate entity)
        {
            var entityB = entity;
            if (entityB != null)
            {
                // The scope's branch rows are rewritten on every save. Any scope other than "1" is
                // stored as the user's granted branches, and only when there is at least one.
                // Scope "1" stores the parsed BranchIds.
                if (entityB.ScopeFlag != "1")
                {
                    EntityParams pa = new EntityParams
                    {
                        SqlFilter = string.Format(" a.id in (SELECT BranchId FROM OperatorBranchGrant WHERE OperId = {0}) ", Sess.User.ID.GetSQLValue())
                    };
                    List<Branch> ls = EntityBiz<BranchBiz, Branch>.Proxy.ListByParams(pa);
                    if (ls != null && ls.Count > 0)
                        EntityBiz<MultipleApproveBranchBiz, MultipleApproveBranch>.Proxy.SetScopeBranches(entityB.ID, ls.Select(x => x.Id).ToList());
                }
                else
                {
                    List<string> Branchs = new List<string>();
                    Branchs = (entity.BranchIds).Split(';').Where(t => !StrUtil.IsEmpty(t)).ToList();
                    EntityBiz<MultipleApproveBranchBiz, MultipleApproveBranch>.Proxy.SetScopeBranches(entityB.ID, Branchs);
                }
            }
            if (entity.IsNewEntity)
            {
                //新增的付会标记为之前的主表记录，在保存后，多审核业务表还是之前标记的ID，需要更新一下
                var oldTemplateId = this.SessionExt().Get<object>("OldTemplateId");
                if (oldTemplateId != null)
                {
                    // Flows saved under the temporary ID are moved to the template's current ID.
                    // If the session entry is missing, they are left as they are.
                    EntityBiz<MultipleApproveFlowBiz, MultipleApproveFlow>.Proxy.UpdateTempId(Convert.ToInt32(oldTemplateId), entity.ID);
                }
            }

        }

        #endregion OVERRIDE

        #region 审核流程

        /// <summary>
        /// 加载模板下的审核流程列表
        /// </summary>
        /// <param name="TemplateId"></param>
        /// <returns></returns>
        [HttpGet]
        public object GetMulApproveFlow(string TemplateId)
        {
            MultipleApproveTemplate entity = new MultipleApproveTemplate();
            // The template passed in here is a fresh instance with only the id string filled in;
            // flows are then looked up by TemplateId.
            return OnLoadingMulApproFlowList(entity, TemplateId);
        }

        /// <summary>
        /// 加载模板时，同时加载审核流程
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public object OnLoadingMulApproFlowList(MultipleApproveTemplate entity, string temId = "")
        {
            List<MultipleApproveFlow> ls_flow = new List<MultipleApproveFlow>();
            // Flows are loaded only for a saved entity. temId takes priority; otherwise the
            // entity's own ID is used.
            if (!entity.IsNewEntity)
            {
                EntityParams pa = new EntityParams();
                if (!string.IsNullOrEmpty(temId))
                {
                    pa.SqlFilter = "a.TemplateId=" + temId.GetSQLValue();
                }
                else
                {
                    pa.SqlFilter = "a.TemplateId='" + entity.ID + "'";
                }
                ls_flow = EntityBiz<MultipleApproveFlowBiz, MultipleApproveFlow>.Proxy.ListByParams(pa);
            }
            List<MultipleApproveFlow> ls = new List<MultipleApproveFlow>();
            foreach (MultipleApproveFlow f in ls_flow)
            {
                // For each flow, its operator rows are split by Flag: 1 marks a role id and 0
                // marks an operator id, and rows with other flags are skipped. The quoted,
                // comma-joined ids are stored on RoleIds and OperIds and reused as IN lists to
                // look up the names.
                List<MultipleApproveFlowOper> ls_op = EntityBiz<MultipleApproveFlowOperBiz, MultipleApproveFlowOper>.Proxy
                                                                                .ListByParams(new EntityParams { SqlFilter = string.Format(" FlowId={0} ", f.ID) });
                string strRollName = "";
                string strOperName = "";
                if (ls_op.Count > 0)
                {
                    string strSelectRoles = "";
                    string strSelectOpers = "";
                    foreach (MultipleApproveFlowOper fo in ls_op)
                    {
                        if (fo.Flag == 1)
                        {
                            strSelectRoles = strSelectRoles + fo.OperId.GetSQLValue() + ",";
                        }
                        if (fo.Flag == 0)
                        {
                            strSelectOpers = strSelectOpers + fo.OperId.GetSQLValue() + ",";
                        }
                    }
                    strSelectRoles = strSelectRoles.TrimEnd(',');
                    strSelectOpers = strSelectOpers.TrimEnd(',');
                    f.RoleIds = strSelectRoles;
                    f.OperIds = strSelectOpers;
                    if (strSelectRoles != "")
                    {
                        foreach (Role fm in EntityBiz<RoleBiz, Role>.Proxy
                                                    .ListByParams(new EntityParams { SqlFilter = string.Format(" a.Id in ({0}) ", strSelectRoles) }))
                        {
                            // Role and operator names have single quotes removed and are joined by
                            // commas. A flow with no operator rows keeps its id and name fields as
                            // loaded.
                            strRollName = strRollName + fm.Name.VarToStr().Replace("'", "") + ",";
                        }
                    }
                    strRollName = strRollName.TrimEnd(',');
                    if (strSelectOpers != "")
                    {
                        foreach (Operator op in EntityBiz<OperatorBiz, Operator>.Proxy
                                                          .ListByParams(new EntityParams { SqlFilter = string.Format(" a.Id in ({0}) ", strSelectOpers) }))
                        {
                            strOperName = strOperName + op.Name.VarToStr().Replace("'", "") + ",";
                        }
                    }
                    strOperName = strOperName.TrimEnd(',');
                    f.RoleName = strRollName;
                    f.OperName = strOperName;
                }
                ls.Add(f);
            }
            // Flows are returned sorted by SeqNum, wrapped as { rows = ... }.
            return new { rows = ls.OrderBy((i) => i.SeqNum).ToList() };
        }

        /// <summary>
        /// Builds an eight-digit day-hour-minute-second string, each part padded to two digits. For
        /// example, day 5 at 09:03:07 gives "05090307", which Convert.ToInt32 turns into 5090307;
        /// the largest value, "31235959", fits in an int.
        /// </summary>
        protected string OldTemplateId
        {
            get
            {
                var day = DateTime.Now.Day; var hour = DateTime.Now.Hour; var minute = DateTime.Now.Minute;
                var second = DateTime.Now.Second;
                var day1 = day < 10 ? "0" + day : day.ToString();
                var hour1 = hour < 10 ? "0" + hour : hour.ToString();
                var minute1 = minute < 10 ? "0" + minute : minute.ToString();
                var second1 = second < 10 ? "0" + second : second.ToString();
                return $"{day1}{hour1}{minute1}{second1}";
            }
        }
        #endregion 审核流程
    }
}
