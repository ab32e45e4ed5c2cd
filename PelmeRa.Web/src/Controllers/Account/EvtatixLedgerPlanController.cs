/*
 * Manages ledger plans: it turns list-query JSON into a SQL filter string, loads plans with their
 * receiving-branch names, and validates and saves a plan along with its receiving-branch rows and
 * detail rows. It also approves plans, stops them and starts manual settlement. Each protected
 * member overrides a SheetPageController hook. Receiving-branch ids travel as one string separated
 * by ';' or ','. Each id is quoted into an SQL IN list when it is queried. OnSaveEntity uses
 * ReceiveBranchIds and Details without null checks, and OnValidate rejects a blank
 * ReceiveBranchIds and an empty Details.
 */
using LanteTec.Model;
using VellaVio.Web;
using ElleRio;
using ZalvoRa.Core;

using TellaVan.Model;
using PelmeRa.Bll;

using PelmeRa.Bll.Account;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;


namespace PelmeRa.Web.Controllers.Account
{

    /// <summary>
    /// 分账方案
    /// </summary>
    public class EvtatixLedgerPlanController : SheetPageController<EvtatixLedgerPlan>
    {
        #region 代码自动生成
        /// <summary>
        /// The value is a fixed string that the base class receives as this page's function id.
        /// </summary>
        protected override string GetFuncId()
        {
            // 权限id
            return "0999";
        }

        /// <summary>
        /// 加载初始列表数据
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage()
        {
            // These defaults come from the current user's settings, so each user's list opens with
            // their own query date range.
            return new
            {
                sheetFromDate = user.SheetQueryDaysBegin,
                sheetToDate = user.SheetQueryDaysEnd,
            };
        }

        /// <summary>
        /// 列表查询条件
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(object obj)
        {
            // The filter starts as " 1=1 " so every condition can be appended with a leading " and
            // ", whatever the count. When obj is null, this is the whole filter and it matches
            // every row.
            var SqlFilter = " 1=1 ";
            if (obj != null)
            {
                // The four date keys are only collected inside the loop and applied after it, so
                // the order of keys in the JSON does not matter.
                string beginDate = "";
                string endDate = "";
                string beginDateFrom = "";
                string EndDateTo = "";
                // The cast assumes obj is a JObject and throws otherwise. Keys are compared with
                // exact case, so "planName" does not reach the PlanName branch.
                foreach (KeyValuePair<string, JToken> t in (JObject)obj)
                {
                    if (t.Key == "OperDateFrom")
                    {
                        beginDate = t.Value.ToString();
                    }
                    else if (t.Key == "OperDateTo")
                    {
                        endDate = t.Value.ToString();
                    }
                    else if (t.Key == "BeginDateFrom")
                    {
                        beginDateFrom = t.Value.ToString();
                    }
                    else if (t.Key == "EndDateTo")
                    {
                        EndDateTo = t.Value.ToString();
                    }
                    else if (t.Key == "Id")
                    {
                        // Id uses the same helper as PlanName and the generic column branch,
                        // unlike the AndQSame helper used for flags and codes.
                        SqlUtil.AndQDoubleLike(ref SqlFilter, "a.Id", BaseUtil.VarToStr(t.Value));
                    }
                    else if (t.Key == "EffectStates")
                    {
                        SqlUtil.AndQSame(ref SqlFilter, "a.EffectFlag", BaseUtil.VarToStr(t.Value));
                    }
                    else if (t.Key == "OperId")
                    {
                        // Only OperId is passed through DecodeKeyAsStr before comparison. Every
                        // other value is used as sent.
                        SqlUtil.AndQSame(ref SqlFilter, "a.OperId", BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(t.Value)));
                    }
                    else if (t.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref SqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(t.Value));
                    }
                    else if (t.Key == "PayWayCode")
                    {
                        SqlUtil.AndQSame(ref SqlFilter, "a.PayWayCode", BaseUtil.VarToStr(t.Value));
                    }
                    else if (t.Key == "PaymentBranchId")
                    {
                        SqlUtil.AndQSame(ref SqlFilter, "a.PaymentBranchId", BaseUtil.VarToStr(t.Value));
                    }
                    else if (t.Key == "ReceiveBranchId" && !string.IsNullOrWhiteSpace(BaseUtil.VarToStr(t.Value)))
                    {
                        // Receiving branches are stored as child rows keyed by sheetId, so the
                        // filter tests for a matching row with exists. Single quotes are doubled
                        // so the value stays inside its literal. A blank value skips this branch
                        // and falls through to the identifier check below.
                        SqlFilter += @" and exists (select 1 from EvtatixLedgerReceiveBranch tx where tx.sheetId = a.id and tx.BranchId = '" + t.Value?.ToString().Replace("'", "''") + "') ";
                    }
                    else if (t.Key == "LedgerStates")
                    {
                        SqlUtil.AndQSame(ref SqlFilter, "a.LedgerStatus", BaseUtil.VarToStr(t.Value));
                    }
                    else if (t.Key == "LedgerType")
                    {
                        SqlUtil.AndQSame(ref SqlFilter, "a.LedgerType", BaseUtil.VarToStr(t.Value));
                    }
                    else if (t.Key == "PlanName")
                    {
                        SqlUtil.AndQDoubleLike(ref SqlFilter, "a.Name", BaseUtil.VarToStr(t.Value));
                    }
                    else if (t.Key == "PaymentLedgerCardId")
                    {
                        SqlUtil.AndQSame(ref SqlFilter, "a.PaymentLedgerCardId", BaseUtil.VarToStr(t.Value));
                    }
                    else if (Regex.IsMatch(t.Key, @"^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        SqlUtil.AndQDoubleLike(ref SqlFilter, "a." + t.Key, BaseUtil.VarToStr(t.Value));
                    }
                }
                // The operDate range is added only when both ends are present. A lone OperDateFrom
                // or OperDateTo is ignored.
                if (!BaseUtil.IsEmpty(beginDate) && !BaseUtil.IsEmpty(endDate))
                {
                    SqlUtil.AndQDate(ref SqlFilter, "a.operDate", beginDate, endDate);
                }
                // The BeginDate and EndDate bounds work independently of each other. Each one is
                // compared against a quoted string literal with its single quotes doubled.
                if (!string.IsNullOrEmpty(beginDateFrom))
                {
                    SqlFilter += " and a.BeginDate >= '" + beginDateFrom.Replace("'", "''") + "' ";
                }
                if (!string.IsNullOrEmpty(EndDateTo))
                {
                    SqlFilter += " and a.EndDate <= '" + EndDateTo.Replace("'", "''") + "' ";
                }
            }

            return SqlFilter;
        }

        /// <summary>
        /// 依据方案执行手工分账
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult ExecuteCreateLedgerSettle(dynamic obj)
        {
            // Status starts at 0, meaning failure, and becomes 1 only once at least one eligible
            // plan has been found.
            ObjResult rt = new ObjResult() { Status = 0 };

            string sheetIdlist = string.Empty;
            sheetIdlist = obj.sheetIdlist;

            if (string.IsNullOrWhiteSpace(sheetIdlist))
            {
                rt.Msg = "没有分账方案信息,请确认。";
                return rt;
            }

            EntityParams pm = new EntityParams();
            // Semicolons become commas and stray separators are trimmed. For example, "A1;A2;"
            // becomes "A1,A2", which the next line turns into in('A1','A2').
            var innerSheetIdlist = sheetIdlist.Replace(';', ',').Trim(',');
            // Only plans that are approved, have EffectFlag "1" and have LedgerWay "0" (the manual
            // way named in the message below) pass. The check only asks whether any plan passes,
            // and ExecuteCreateLedgerSettle then receives the original sheetIdlist string.
            pm.SqlFilter = string.Format(" 1=1 and a.ApproveFlag = '1' and a.LedgerWay = '0' and a.EffectFlag = '1' and a.id in('{0}') ", innerSheetIdlist.Replace("'", "''").Replace(",", "','"));
            var plans = EvtatixLedgerPlanBiz.Proxy.ListByParams(pm);
            if (plans == null || !plans.Any())
            {
                rt.Msg = "没有已审核且分账方式为手动分账，已启用的分账方案信息,请确认。";
                return rt;
            }

            rt.Status = 1;
            rt.Data = EvtatixLedgerPlanBiz.Proxy.ExecuteCreateLedgerSettle(sheetIdlist);

            return rt;
        }

        /// <summary>
        /// 加载完成查询结果后调用
        /// </summary>
        /// <returns></returns>
        protected override object OnGetData(EntityParams pm)
        {
            // If the base result is not a List of plans, the as-cast yields null and null is
            // returned.
            var listLedgerPlan = base.OnGetData(pm) as List<EvtatixLedgerPlan>;
            if (listLedgerPlan != null && listLedgerPlan.Any())
            {
                // Joining the ids with "','" makes the format below produce in('id1','id2'), so
                // one query fetches the branches for the whole page.
                string sheetIdlist = string.Join("','", listLedgerPlan.Select(x => x.Id).ToArray());

                pm = new EntityParams();
                pm.SqlFilter = string.Format(" 1=1 and a.sheetId in('{0}') ", sheetIdlist);
                var branchs = EvtatixLedgerReceiveBranchBiz.Proxy.ListByParams(pm);
                if (branchs != null && branchs.Any())
                {
                    // Each plan gets the comma-joined names of its own branch rows, or an empty
                    // string when it has none. When the query returns no rows at all, the names
                    // are left untouched.
                    listLedgerPlan.ForEach(o => o.ReceiveBranchNames = string.Join(",",
                            branchs.Where(x => x.SheetId == o.Id).Select(t => t.BranchName).ToArray()));
                }
            }

            return listLedgerPlan;
        }

        /// <summary>
        /// 终止分账方案
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public object StopLedgerPlan(dynamic obj)
        {
            ObjResult objResult = new ObjResult();

            // canStop keeps only the first failed check's message: approval is checked first, then
            // EffectFlag.
            bool canStop = true;
            string planId = obj.sheetId;

            try
            {

                // Any exception from Load, including a null mod, or from Stop is caught, and its
                // message is returned without Status being set to 1.
                EvtatixLedgerPlan mod = EvtatixLedgerPlanBiz.Proxy.Load(planId);
                if (!mod.ApproveFlag)
                {
                    canStop = false;
                    objResult.Msg = "该分账未审核";
                }
                if (canStop && mod.EffectFlag != "1")
                {
                    canStop = false;
                    objResult.Msg = "分账方案必须为启用状态";
                }

                if (canStop)
                {
                    // The fixed "2" and the current user's ID are passed to Stop.
                    EvtatixLedgerPlanBiz.Proxy.Stop(planId, "2", Sess.User.ID);
                    objResult.Status = 1;
                }

            }
            catch (Exception e)
            {
                objResult.Msg = e.Message;
            }
            return objResult;
        }

        /// <summary>
        /// 审核方法
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnApprove(string id)
        {
            var rt = new ObjResult();
            // Status is set before Approve runs. Nothing here catches errors from Approve, so they
            // leave this method.
            rt.Status = 1; // 0不成功;1成功
            EvtatixLedgerPlanBiz.Proxy.Approve(id, true, Sess.User.ID);
            return rt;
        }

        /// <summary>
        /// 对结果进行获取
        /// </summary>
        /// <param name="entity">编辑的实体</param>
        /// <returns></returns>
        protected override object OnLoadPage(EvtatixLedgerPlan entity)
        {
            // 定义是否有打印权限
            entity.SuperGrantFlag = user.SuperGrantFlag;

            // A new plan skips the status calculation and the branch and detail decoration. It
            // returns an empty branch-name array and the pay-way list instead.
            if (entity.IsNewEntity)
            {
                //添加修改可删除默认设未然是未生效，有生效有效期判定
                return new
                {
                    receiveBrancheNames = new JArray(),
                    hasEffect = false,
                    effectStr = "未生效",
                    payWayList = EvtatixLedgerPlanBiz.Proxy.GetEvtatixLedgerPayWayList().Select(x => new
                    {
                        PayWayCode = x.PayWayCode,
                        PayWayName = x.PayWayName
                    })
                };
            }
            // An empty Id or an unapproved plan always shows "未生效". For approved plans, the effect
            // flag and the dates are read again through EvtatixLedgerPlanBiz by Id instead of from
            // the entity. DateTime.Parse throws if either date string cannot be parsed.
            bool hasEffects = entity.Id != "" ? entity.ApproveFlag : false;
            string effectStrs = "未生效";

            if (hasEffects == false)
            {
                effectStrs = "未生效";
            }
            else
            {
                if (EvtatixLedgerPlanBiz.Proxy.GetEffectFlag(entity.Id) == "0")
                {
                    effectStrs = "已终止";
                }
                else if (DateTime.Parse(EvtatixLedgerPlanBiz.Proxy.GetBeginDate(entity.Id)) <= DateTime.Today)
                {
                    effectStrs = "已生效";
                }
                else
                {
                    effectStrs = "未生效";
                }
                // The end-date check runs last, so an expired plan shows "已过期" even if it was
                // stopped or has not begun. For example, EffectFlag "0" plus an end date before
                // today gives "已过期".
                if (DateTime.Parse(EvtatixLedgerPlanBiz.Proxy.GetEndDate(entity.Id)) < DateTime.Today)
                {
                    effectStrs = "已过期";
                }
            }
            if (entity.ReceiveBranchs != null)
            {
                // Duplicate branch ids collapse: rows B1, B1, B2 give "B1;B2" and
                // ReceiveBranchSelectQty 2. The names come from the Name column of Branch for
                // those ids.
                var branchIdList = entity.ReceiveBranchs.Select(x => x.BranchId).Distinct().ToArray();
                entity.ReceiveBranchIds = string.Join(";", branchIdList);
                entity.ReceiveBranchNames = CommonBiz.Proxy.GetPickNamesByIds3("Branch", "Name", branchIdList);
                entity.ReceiveBranchSelectQty = branchIdList?.Count() ?? 0;
            }

            if (entity.Details != null && entity.Details.Any())
            {
                // The rate is shown as percent text, so a LedgerRate of 30 displays as "30%".
                entity.Details.ForEach(p => p.LedgerRateName = p.LedgerRate.ToString() + "%");
            }


            // The branch fields and detail labels are written onto entity itself, so only the
            // status text and the pay-way list go into this returned object.
            return new
            {
                hasEffect = hasEffects,
                effectStr = effectStrs,
                payWayList = EvtatixLedgerPlanBiz.Proxy.GetEvtatixLedgerPayWayList().Select(x => new
                {
                    PayWayCode = x.PayWayCode,
                    PayWayName = x.PayWayName
                })
            };
        }

        /// <summary>
        /// 当加载新实体时触发
        /// </summary>
        /// <returns></returns>
        protected override void OnNewEntity(EvtatixLedgerPlan mod)
        {
            // These are new-plan defaults. LedgerWay "1" is the automatic way that OnValidate
            // checks, and LedgerTime 1 already meets its rule of more than 0. The plan starts with
            // EffectFlag "0" and is valid for one year from now.
            mod.LedgerType = "0";
            mod.LedgerCycle = "0";
            mod.LedgerTime = 1;
            mod.LedgerWay = "1";
            mod.ServiceFeeFlag = "1";
            mod.EffectFlag = "0";
            mod.BeginDate = DateTime.Now;
            mod.EndDate = DateTime.Now.AddYears(1);
        }

        /// <summary>
        /// 执行保存前的数据合法性校验
        /// </summary>
        /// <param name="entity">分账方案实体</param>
        /// <returns>通过校验返回Status=1,否则返回Status=0</returns>
        protected override ObjResult OnValidate(EvtatixLedgerPlan entity)
        {
            // Checks run in a fixed order, and the first failure returns with its message and
            // Status 0. The name-uniqueness and repeat checks query the database, so they come
            // last.
            ObjResult rt = new ObjResult() { Status = 0 };

            if (string.IsNullOrWhiteSpace(entity.PaymentBranchId))
            {
                rt.Msg = "必须指定付款机构。";
                return rt;
            }

            if (string.IsNullOrWhiteSpace(entity.ReceiveBranchIds))
            {
                rt.Msg = "必须指定收款机构。";
                return rt;
            }

            // This is the same normalization that OnSaveEntity applies. "B1;B2;" splits to B1 and
            // B2, and any of them equal to PaymentBranchId rejects the plan.
            string[] receiveBranchs = entity.ReceiveBranchIds
                .Replace(';', ',')
                .Trim(',').Split(',');

            if (receiveBranchs != null && receiveBranchs.Any(x => x == entity.PaymentBranchId))
            {
                rt.Msg = "付款机构与收款机构一致，不允许保存";
                return rt;
            }

            if (entity.Details == null || entity.Details.Count == 0)
            {
                rt.Msg = "没有明细，不能保存";
                return rt;
            }

            // Only the automatic way (LedgerWay "1") needs a positive day count, because
            // OnSaveEntity stores 0 for the manual way.
            if (entity.LedgerWay == "1" && entity.LedgerTime <= 0)
            {
                rt.Msg = "自动结算时，结算天数必须大于0";
                return rt;
            }

            foreach (var p in entity.Details)
            {
                if (string.IsNullOrWhiteSpace(p.PayWayCode))
                {
                    rt.Msg = "请选择明细款项";
                    return rt;
                }

                if (p.ServiceFeeRate < 0)
                {
                    rt.Msg = "明细手续费费率不能小于0，不能保存";
                    return rt;
                }
            }

            if (EvtatixLedgerPlanBiz.Proxy.IsExisNameNew(entity.Id, entity.Name))
            {
                rt.Msg = "方案名称已存在，不能保存";
                return rt;
            }
            // RepeatValidate returns the id of a conflicting plan, which is shown in the message,
            // or a blank string when there is no conflict.
            string sheetId = EvtatixLedgerPlanBiz.Proxy.RepeatValidate(entity);
            if (!string.IsNullOrWhiteSpace(sheetId))
            {
                rt.Msg = "付款机构、收款机构、款项、日期校验不通过，在单据【" + sheetId + "】中已存在重复设置，不能保存";
                return rt;
            }
            rt.Status = 1;
            return rt;
        }

        /// <summary>
        /// 当保存实体时触发
        /// </summary>
        /// <returns></returns>
        protected override void OnSaveEntity(EvtatixLedgerPlan entity)
        {
            if (entity.IsNewEntity)
            {
                // The id, sheet type, operator and operator date are stamped only on creation, so
                // edits keep the original operator and number. The number comes from GetSheetNo
                // with prefix "FZ" and the operator's branch.
                entity.Id = MiscBiz.Proxy.GetSheetNo("FZ", Sess.User.OperBranchId);
                entity.SheetType = "FZ";
                entity.OperDate = DateTime.Now;
                entity.OperId = Sess.User.ID;
                entity.OperBranchId = Sess.User.OperBranchId;
            }

            // ReceiveBranchs is rebuilt from ReceiveBranchIds on every save, so the string is what
            // gets stored. Clear throws if the collection is null.
            entity.ReceiveBranchs.Clear();

            if (entity.LedgerWay == "0")
            {
                // Manual plans always store LedgerTime 0, whatever the form sent.
                entity.LedgerTime = 0;
            }

            EntityParams pm = new EntityParams();
            entity.ReceiveBranchIds = entity.ReceiveBranchIds.Replace(';', ',').Trim(',');
            pm.SqlFilter = string.Format(" 1=1 and a.id in('{0}') ", entity.ReceiveBranchIds.Replace("'", "''").Replace(",", "','"));
            // One query loads every listed branch. Ids with no Branch row are skipped in the loop,
            // and rows are added in the order the ids appear in the string.
            var branchs = BranchBiz.Proxy.ListByParams(pm);

            string[] receiveBranchs = entity.ReceiveBranchIds.Split(',');
            for (int i = 0; i < receiveBranchs.Length; i++)
            {
                var id = receiveBranchs[i];
                var branch = branchs.FirstOrDefault(x => x.Id == id);
                if (branch != null && !string.IsNullOrWhiteSpace(branch.Id))
                {
                    entity.ReceiveBranchs.Add(new EvtatixLedgerReceiveBranch()
                    {
                        SheetId = entity.Id,
                        BranchId = branch.Id,
                        BranchName = branch.Name
                    });
                }
            }
            foreach (var d in entity.Details)
            {
                // This must run after the Id assignment above, so details of a new plan carry the
                // generated sheet number.
                d.SheetId = entity.Id;
            }


            // The base save receives the entity only after its id, branch rows and detail links
            // are all set.
            base.OnSaveEntity(entity);
        }

        #endregion

    }
}
