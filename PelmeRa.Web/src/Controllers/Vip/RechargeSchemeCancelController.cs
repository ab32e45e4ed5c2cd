/*
 * Drives the list, edit, approve and print pages for recharge scheme cancel sheets on top of
 * SheetPageController, which calls these overrides. Query objects become a SQL WHERE fragment, and
 * new sheets get operator and scope defaults. Saving checks branch and member scope, assigns a
 * "PN" sheet number and records which branches the sheet is granted to. OnGetDataByVoucherId and
 * OnLoadPage turn semicolon-separated branch and member class ids into names for display, and
 * printing fills a two-column table with matching recharge schemes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZalvoRa.Core;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Bll;
using GalvaVio.Web;

using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System.Web.Http;
using PelmeRa.Model.Vip;
using System.Data;
using Newtonsoft.Json.Linq;
using PelmeRa.Bll.Vip;


namespace PelmeRa.Web.Controllers.Vip
{
    public class RechargeSchemeCancelController : SheetPageController<PelmeRa.Model.Vip.RechargeSchemeCancel>
    {
        /// <summary>
        /// 实现基类获取功能菜单ID的接口
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {
            return "0625";
        }

        #region 3个接口函数

        /// <summary>
        /// 实现基类列表查询语句过滤的接口方法
        /// </summary>
        /// <param name="obj">额外的参数输入对象</param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {

            // An always-true seed lets each SqlUtil helper append to the string by reference, and
            // an empty query object still yields an unfiltered list.
            string sqlFilter = " 1 = 1 ";

            // With a null query object no date range is added at all; otherwise a range on
            // a.operDate is always added, even when neither date key is present.
            if (obj != null)
            {
                string sOperDateFrom = "";
                string sOperDateTo = "";
                // Keys other than the named ones become double-like filters on a column of the
                // same name, but only if they match the identifier pattern; any other key is
                // ignored.
                foreach (var item in (JObject)obj)
                {
                    if (item.Key == "OperDateFrom") { sOperDateFrom = item.Value.ToString(); }
                    else if (item.Key == "OperDateTo") { sOperDateTo = item.Value.ToString(); }
                    else if (item.Key == "Id") { SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(item.Value)); }
                    else if (item.Key == "OperId") { SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.VarToStr(item.Value)); }
                    else if (item.Key == "ApproveFlag") { SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag",   BaseUtil.VarToStr(item.Value)); }
                    else if (Regex.IsMatch(item.Key, @"^[A-Za-z_][A-Za-z0-9_]*$")) { SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + item.Key, BaseUtil.VarToStr(item.Value)); }
                }
                // A missing start date falls back to 2000-01-01 and a missing end to ten years
                // from today, so a query object with neither key covers, for example, 2000-01-01
                // up to today plus ten years.
                DateTime BeginDate = string.IsNullOrEmpty(sOperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(sOperDateFrom);
                DateTime EndDate = string.IsNullOrEmpty(sOperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(sOperDateTo);

                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", BeginDate.ToString("yyyy-MM-dd"), EndDate.ToString("yyyy-MM-dd"));

            }

            return sqlFilter;
        }
        /// <summary>
        /// 实现基类的加载列表主查询时后台修改查询条件的扩展接口
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage()
        {
            //计算列表特定条件日期查询的开始日期
            string sOperDateFrom = user.SheetQueryDaysBegin;
            string sOperDateTo = user.SheetQueryDaysEnd;
            // The property names match the keys OnSqlFilter reads, so the user's default query
            // window can come back to it as the date range.
            return new { OperDateFrom = sOperDateFrom, OperDateTo = sOperDateTo };
        }

        /// <summary>
        /// 新增方案页面的初始化
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(RechargeSchemeCancel entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.BranchFlag = "0";//机构范围为所有
            entity.PromotionFlag = "1";//默认全部会员
            // Formatting as yyyy-MM-dd and parsing back drops the time, giving midnight of today.
            entity.OperDate = DateTime.Parse(DateTime.Today.ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// 保存前的校验
        /// </summary>
        /// <param name="entity"></param>
        protected override PelmeRa.Web.Models.ObjResult OnValidate(RechargeSchemeCancel entity)
        {
            // Status stays 0 (failure) until every check passes; each check returns at the first
            // problem with its message.
            PelmeRa.Web.Models.ObjResult result = new PelmeRa.Web.Models.ObjResult() { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return result;
            }

            // A branch scope of "1" needs a branch list. OnSaveEntity stores any flag other than
            // "0" as "1".
            if (entity.BranchFlag == "")
            {
                result.Msg = "机构范围不能为空!";
                return result;
            }
            if (entity.BranchFlag == "1" && string.IsNullOrEmpty(entity.BranchId))
            {
                result.Msg = "机构范围选择指定门店时，机构列表不能为空。";
                return result;
            }
            if (entity.PromotionFlag == "")
            {
                result.Msg = "会员范围不能为空!";
                return result;
            }
            // A member scope of "2" needs member class ids; other non-empty values pass without
            // them.
            if (entity.PromotionFlag == "2" && string.IsNullOrEmpty(entity.VipClsId))
            {
                result.Msg = "会员范围选择指定会员时，会员类别不能为空！";
                return result;
            }
            result.Status = 1;
            return result;
        }

        protected override object OnLoadPage(RechargeSchemeCancel entity)
        {
            string[] branchIdList;
            string[] vipClsIdList;
            string branchNames = string.Empty;
            string vipClsNames = string.Empty;
            //根据id得到机构名
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                // A stored value such as "01;02;" loses its trailing separator and splits into
                // ["01","02"]. Only ids found in the full branch list produce names, so unknown
                // ids are silently dropped.
                branchIdList = entity.BranchId.TrimEnd(';').Split(';');
                List<Model.Branch> brancheslist = EntityBiz<BranchBiz, Branch>.Proxy.ListAll();
                branchNames = string.Join(";", brancheslist.Where(i => branchIdList.Contains(i.Id)).Select(i => i.Name));
            }
            //根据id得到会员类别名
            if (!String.IsNullOrEmpty(entity.VipClsId))
            {
                vipClsIdList = entity.VipClsId.TrimEnd(';').Split(';');
                List<Model.VipCls> vipClslist = EntityBiz<VipClsBiz, VipCls>.Proxy.ListAll();
                vipClsNames = string.Join(";", vipClslist.Where(i => vipClsIdList.Contains(i.Id)).Select(i => i.Name));
            }
            // Names come back joined by semicolons in the order of the master list, not the stored
            // id order.
            return new { BranchsNames = branchNames.TrimEnd(';'), VipclsNames = vipClsNames.TrimEnd(';') };
        }

        /// <summary>
        /// 按电子券号显示信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public object OnGetDataByVoucherId(dynamic obj)
        {
            PelmeRa.Web.Models.ObjResult result = new PelmeRa.Web.Models.ObjResult() { Status = 0, Msg = "" };
            var ep = new EntityParams();
            string rechargeSchemeCancelId = obj.id;
            ep.SqlFilter = "a.Id='" + (rechargeSchemeCancelId ?? string.Empty).Replace("'", "''") + "'";

            // The posted id is used both to load the recharge scheme plan and to read its branch
            // grants, so both must share that id.
            var RechargeSchemePlan = EntityBiz<RechargeSchemePlanBiz, RechargeSchemePlan>.Proxy.Load(rechargeSchemeCancelId);
            string BranchsNames = "";
            string VipclsNames = "";

            DataTable dt = EntityBiz<SheetBranchGrantBiz, SheetBranchGrant>.Proxy.SelectSheetBranchGrant(rechargeSchemeCancelId);
            string BranchId = string.Empty;
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // "*" rows are the all-branches grant written by OnSaveEntity and carry no
                    // branch name, so they are skipped; a plan granted to all branches returns an
                    // empty BranchId.
                    if (dt.Rows[i]["BranchId"].ToString().Trim() != "*")
                    {
                        BranchId = BranchId + dt.Rows[i]["BranchId"].ToString().Trim() + ";";
                    }
                }
                //根据id得到机构名
                if (!string.IsNullOrEmpty(BranchId))
                {
                    string[] BranchIdList = BranchId.TrimEnd(';').Split(';');
                    List<Model.Branch> brancheslist = EntityBiz<BranchBiz, Branch>.Proxy.ListAll();
                    BranchsNames = string.Join(";", brancheslist.Where(j => BranchIdList.Contains(j.Id)).Select(j => j.Name));
                }
            }
            //根据id得到会员类别名
            if (!String.IsNullOrEmpty(RechargeSchemePlan.VipClsId))
            {
                // Plan member class ids may be separated by commas or semicolons; "A,B;" becomes
                // "A;B" and splits into two ids.
                string[] VipIdList = RechargeSchemePlan.VipClsId.Replace(',', ';').TrimEnd(';').Split(';');
                List<Model.VipCls> vipClslist = EntityBiz<VipClsBiz, VipCls>.Proxy.ListAll();
                VipclsNames = string.Join(";", vipClslist.Where(i => VipIdList.Contains(i.Id)).Select(i => i.Name));
            }

            result.Status = 1;
            // The plan's PromotionFlag is returned under the name VipCardFlag, and the id lists
            // are returned without a trailing separator.
            return new
            {
                result,
                BranchFlag = RechargeSchemePlan.BranchFlag,
                VipCardFlag = RechargeSchemePlan.PromotionFlag,
                BranchId = !string.IsNullOrEmpty(BranchId) ? BranchId.TrimEnd(';') : string.Empty,
                VipClsId = !string.IsNullOrEmpty(RechargeSchemePlan.VipClsId) ? RechargeSchemePlan.VipClsId.Replace(',', ';').TrimEnd(';') : string.Empty,
                BranchsName = BranchsNames.TrimEnd(';'),
                VipclsName = VipclsNames.TrimEnd(';')
            };
        }

        /// <summary>
        /// 保存变动
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(RechargeSchemeCancel entity)
        {
            List<string> grantBranchIds = new List<string>();
            //新建不存在冲正单
            if (entity.IsNewEntity)
            {
                // The sheet number must be assigned before the grant inserts below, because they
                // are keyed by entity.Id and entity.Type.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PN", Sess.User.OrganNo);
                entity.Type = "PN";//预留类型
            }
            //所有机构
            if (entity.BranchFlag == "0")
            {
                entity.BranchFlag = "0";
                // "*" stands for every branch; OnGetDataByVoucherId skips rows holding it.
                string branchId = "*";
                EntityBiz<SheetBranchGrantBiz, SheetBranchGrant>.Proxy.InsertSheetBranchGrantZero(entity.Id, entity.Type, branchId);
            }
            else//指定了门店，保存了门店
            {
                entity.BranchFlag = "1";
                if (entity.BranchId != "")
                {
                    // Empty segments are skipped, so "01;;02;" grants branches 01 and 02. When
                    // BranchId is empty no grant rows are inserted.
                    for (int i = 0; i < entity.BranchId.Split(';').Length; i++)
                    {
                        if (entity.BranchId.Split(';')[i] != "")
                        {
                            grantBranchIds.Add(entity.BranchId.Split(';')[i]);
                        }
                    }
                    EntityBiz<SheetBranchGrantBiz, SheetBranchGrant>.Proxy.InsertSheetBranchGrant(entity.Id, entity.Type, grantBranchIds);
                }
            }
        }
        #endregion

        #region 审核变动

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnApprove(string id)
        {
            var result = new ObjResult();
            // Approves the sheet first, then runs the plan entry approval for the same id; Status
            // 1 is set once both calls return.
            EntityBiz<RechargeSchemeCancelBiz, RechargeSchemeCancel>.Proxy.Approve(id, true, Sess.User.ID);
            EntityBiz<RechargeSchemeCancelBiz, RechargeSchemeCancel>.Proxy.RechargeSchemePlanEntryApprove(id);
            result.Status = 1;
            return result;
        }

        #endregion

        #region 打印

        /// <summary>
        /// 打印主表
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string sBillCode = queryParam.Id;
            string sSheetType = param.SheetType;
            // GetTable supplies the column layout that GetItemBySheetType fills.
            DataTable dt = GetTable(); //存储单号，和方案单号等名称

            #region 存储单号，和方案单号等名称
             dt = GetItemBySheetType(dt, sSheetType, sBillCode, param);
            #endregion

            return dt;
        }
        /// <summary>
        /// 打印附表-单据类型为储值方案
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="id"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            string sBillCode = id;
            EntityParams ep = new EntityParams();
            ep.SqlFilter = "a.Id='" + (sBillCode ?? string.Empty).Replace("'", "''") + "'";
            //查询表头信息
            List<RechargeScheme> rsmList = EntityBiz<RechargeSchemeBiz, RechargeScheme>.Proxy.ListByParams(ep);
            // One row is added per scheme whose Id equals the bill code; with no match the table
            // is returned with its columns and no rows.
            for (int i = 0; i < rsmList.Count; i++)
            {
                DataRow dr = dt.NewRow();
                dr["RechargeSchemeId"] = rsmList[i].Id;
                dr["RechargeSchemeName"] = rsmList[i].Name;
                dt.Rows.Add(dr);
            }

            return dt;
        }
        private DataTable GetTable()
        {
            // Column names must match those written in GetItemBySheetType, or adding values to a
            // row will fail.
            DataTable dt = new DataTable()
            {
                Columns = { "RechargeSchemeId", "RechargeSchemeName"}
            };
            return dt;
        }
        #endregion
    }
}
