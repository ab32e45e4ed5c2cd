/*
 * Serves device (MAC address) binding records on a page whose left side is a branch tree, by
 * overriding hooks of TreePageController to build SQL filter fragments, validate and stamp
 * entries, and report license counts before the list loads. Three extra POST endpoints return
 * paged lists of operators, branches and store-site authorization data. The first two follow the
 * same path: a query filter that starts from " 1=1 ", an optional tree filter appended after it,
 * and a fetch limited to the session user's branches. That fetch then writes the total back into
 * the PagerInfo that the endpoint reads afterwards.
 */
namespace PelmeRa.Web.Controllers.Sys{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web.Http;
    using ZalvoRa.Core;
    using BelneFen;
    using TellaVan.Model;
    using PelmeRa.Bll;
    using PelmeRa.Bll.SysManagement;
    using PelmeRa.Model;
    using PelmeRa.Model.SysManagement;
    using PelmeRa.Web.Classes.Auth.GlobalAuthAsset;
    using PelmeRa.Web.Controllers.Page;
    using PelmeRa.Web.Auth;
    using PelmeRa.Web.Models;
    using Newtonsoft.Json.Linq;
    /// <summary>
    /// 设备绑定申请
    /// </summary>
    public class SysMacAddrController : TreePageController<SysMacAddr> {
        /// <summary>
        /// Supplies the function id that the base controller asks for through this override.
        /// </summary>
        protected override string GetFuncId() {
            return "1215";
        }
        //**************************************************//
        /// <summary>
        /// 下拉框树
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override DataTable GetTreeData(object obj) {
            // By default the dropdown tree offers only branches whose Property is '0'.
            string sqlFilter = " AND A.Property='0' ";
            // For an operator whose own branch property is not "0" and who lacks the super grant
            // flag, the default filter is replaced, not extended, by the branches granted to that
            // operator in OperatorBranchGrant.
            if (user.OperBranchProperty != "0" && user.SuperGrantFlag != "1") {
                sqlFilter = string.Format(" AND A.Id IN (SELECT BranchId FROM OperatorBranchGrant WHERE OperId = '{0}')", user.ID);
            }
            // Appended on top of whichever filter was chosen above. For example, an operator with
            // property "6" and no super grant gets the grant subquery plus Property IN ('6','8').
            if (user.OperBranchProperty == "6" || user.OperBranchProperty == "8") {
                sqlFilter += " AND A.Property IN ('6','8')";
            }
            return BranchBiz.Proxy.ListForTree2(sqlFilter);
        }
        public override DataTable GetTreeData(string id) {
            // Loads the direct children of the given node and excludes the node itself. The id has
            // its quotes doubled by EscapeSql before it is formatted in.
            string sqlFilter = string.Format(" AND A.ParentId ='{0}' AND A.ID<>'{0}' ", EscapeSql(id));
            return BranchBiz.Proxy.ListForTree2(sqlFilter);
        }
        //**************************************************//
        bool isLogin = false;
        /// <summary>
        /// 加载列表数据之前
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage() {
            isLogin = false;
            //**************************************************//
            AuthListAnalysis analysis = AuthUtil.GetAuthListAnalysis(null);
            // Called with a zero flow id and empty strings, so the result gives the overall
            // licensed count (AuthValue) and the count in use (RealValue) as strings.
            AuthAnalysisResult<string> result = analysis.ValidateAuthCount(0, "", "");
            //**************************************************//
            string strMacCount = result.AuthValue;
            string strRealCount = result.RealValue;
            //**************************************************//
            int appMacCount = SysMacAddrBiz.Proxy.GetApprovedMacCount();
            int whitelistCount = SysMacAddrBiz.Proxy.GetWhiteListOperatorCount();
            //**************************************************//
            string caption = "";
            //**************************************************//
            int newAuthCount = BaseUtil.VarToInt(analysis.GetNewAuthCountString());
            int useUnitPayCount = SysBranchBiz.Proxy.UseUnionPayCount();
            //**************************************************//
            if (CustomWebConfigRetriever.AppIsCityPaltForm()) {
                LocalBatchAuth localBatchAuth = new LocalBatchAuth();
                int expireBatchCount = BaseUtil.VarToInt(localBatchAuth.GetExpireBatchAuthCount());
                strMacCount = BaseUtil.VarToStr(BaseUtil.VarToInt(strMacCount) - expireBatchCount);
            }
            //**************************************************//
            return new {
                macCount = strMacCount,
                realCount = strRealCount,
                appMacCount = appMacCount,
                whitelistCount = whitelistCount,
                caption = caption,
                isLogin = 0,
                maxPowerCount = 0,
                newAuthCount = newAuthCount,
                useUnitPayCount= useUnitPayCount
            };
        }
        /// <summary>
        /// 加载编辑页面之前
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override object OnLoadPage(SysMacAddr entity) {
            //**************************************************//
            Power.CanApprove = false;
            //**************************************************//
            return new { };
        }
        /// <summary>
        /// 新增加之前
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(SysMacAddr entity) {
            // New entries start active, so OnValidate runs the license check for them unless the
            // flag is cleared before saving.
            entity.StatusFlag = true;
        }
        /// <summary>
        /// 保存之前,注意此时实体对象已经被赋值
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(SysMacAddr entity) {
            //**************************************************//
            entity.MACAddr = entity.MACAddr.ToUpper();
            // The MAC address is uppercased above so that stored values share one letter case. The
            // operation date is the server's local time and is reset on every save, edits
            // included.
            entity.OperDate = DateTime.Now;
        }
        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(SysMacAddr entity) {
            //**************************************************//
            ObjResult r = new ObjResult();
            // Status 0 marks failure. Each early return below carries only a message, and Status
            // becomes 1 only when every check has passed.
            r.Status = 0;
            //**************************************************//
            if (string.IsNullOrEmpty(entity.MACAddr)) {
                r.Msg = "请输入MAC地址！";
                return r;
            }
            //**************************************************//
            if (entity.MACAddr.Split(';').Length > 2) {
                r.Msg = "最多只能用1个分号分隔，录入2个MAC地址";
                return r;
            }
            //**************************************************//
            if (entity.MACAddr.Length >= 200) {
                r.Msg = "MAC地址长度必须小于200字符！";
                return r;
            }
            //**************************************************//
            if (entity.IsNewEntity && SysMacAddrBiz.Proxy.IsExistMacAddr(entity.MACAddr)) {
                r.Msg = "MAC地址已经存在！";
                return r;
            }
            //**************************************************//
            if (string.IsNullOrEmpty(entity.OperId)) {
                r.Msg = "申请人不能为空！";
                return r;
            }
            // A null memo is allowed. A memo is rejected once it exceeds 100 characters.
            if (entity.Memo != null && entity.Memo.Length > 100) {
                r.Msg = "备注长度不能大于50汉字！";
                return r;
            }
            //**************************************************//
            if (entity.StatusFlag) {
                AuthUtil.GetSrvSpy("");
                AuthListAnalysis analysis = AuthUtil.GetAuthListAnalysis(null);
                int authCount = BaseUtil.VarToInt(analysis.GetAuthCount());
                AuthType type = analysis.GetAuthType();
                // A Free license type needs no count check.
                if (type != AuthType.Free)
                {
                    // Unlike the list page, this passes the entry's FlowId and OperBranchId to the
                    // validator.
                    AuthAnalysisResult<string> result = analysis.ValidateAuthCount(entity.FlowId, "", entity.OperBranchId);
                    //**************************************************//
                    int appMacCount = SysMacAddrBiz.Proxy.GetApprovedMacCount();
                    int whitelistCount = SysMacAddrBiz.Proxy.GetWhiteListOperatorCount();
                    //**************************************************//
                    if (!result.IsValid)
                    {
                        r.Msg = result.Msg;
                        return r;
                    }
                }
            }
            //**************************************************//
            r.Status = 1;
            return r;
        }
        protected override string OnTreeFilter(dynamic obj) {
            //**************************************************//
            string sqlFilter = "";
            // Only the "Id" key is used and other keys are ignored. If several "Id" keys appear,
            // the last one wins, and with none the filter stays empty.
            foreach (var q in (JObject)obj) {
                if (q.Key == "Id") {
                    sqlFilter = string.Format(" and a.OperBranchId='{0}' ", EscapeSql(q.Value));
                }
            }
            return sqlFilter;
        }
        /// <summary>
        /// 根据查询参数,返回查询条件
        /// </summary>
        /// <param name="obj"></param>
        protected override string OnSqlFilter(dynamic obj) {
            //**************************************************//
            string sqlFilter = " 1=1 ";
            if (obj != null) {
                foreach (var q in (JObject)obj) {
                    // ApproveFlag is matched exactly. BothId is matched with a like-match against
                    // MACAddr.
                    if (q.Key == "ApproveFlag") {
                        SqlUtil.AndQSame(ref sqlFilter, "ApproveFlag", BaseUtil.VarToStr(q.Value));
                    } else if (q.Key == "BothId") {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "MACAddr", BaseUtil.VarToStr(q.Value));
                    } else if (IsSafeFieldName(q.Key)) {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + q.Key, BaseUtil.VarToStr(q.Value));
                    }
                }
            }
            //**************************************************//
            return sqlFilter;
        }
        /// <summary>
        /// 取列表数据
        /// </summary>
        /// <param name="pm"></param>
        /// <returns></returns>
        protected override object OnGetData(EntityParams pm) {
            // Limits the list to records whose OperBranchId is among the branches that
            // Sys_Fn_Select_OperatorBranch returns for the session user.
            pm.SqlFilter += " and a.OperBranchId in (select * from Sys_Fn_Select_OperatorBranch('" + Sess.User.ID + "')) ";
            object srcData = base.OnGetData(pm);
            // The record count is replaced by the number of active entries in the list just
            // loaded. For example, 10 rows of which 7 are active set the count to 7.
            pm.PagerInfo.SetRecordCount((srcData as List<SysMacAddr>).Count(p => p.StatusFlag));
            //**************************************************//
            return srcData;
        }

        /// <summary>
        /// 获得批量授权数据列表信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public PagedList<Operator> GetListData1(dynamic obj)
        {
            var pagedList = new PagedList<Operator>();
            EntityParams pm = new EntityParams();
            //**************************************************//
            PagerInfo pagerInfoObj = new PagerInfo();
            // The client sends a 1-based page number and PagerInfo uses a 0-based one, so page 1
            // becomes index 0.
            pagerInfoObj.ActiveIndex = (int)obj.ActiveIndex.Value - 1;
            pagerInfoObj.PageSize = (int)obj.PageSize.Value;
            pm.PagerInfo = pagerInfoObj;
            string sqlFilter = "";
            //**************************************************//
            sqlFilter = this.OnSqlFilter1(obj.QueryParam);
            //**************************************************//
            if (obj.TreeParam != null)
            {
                // Appended after the query filter because tree fragments begin with " and " and
                // rely on the leading " 1=1 ".
                sqlFilter += this.OnTreeFilter1(obj.TreeParam);
            }
            pm.PagerInfo = pagerInfoObj;
            pm.SqlFilter = sqlFilter;
            var dataList = this.OnGetData1(pm);
            pagedList.DataList = dataList;
            // Read back only after OnGetData1 has set the record count on the same PagerInfo.
            pagedList.TotalCount = ((PagerInfo)pm.PagerInfo).GetRecordCount();
            //**************************************************//
            return pagedList;
        }

        protected string OnSqlFilter1(dynamic obj)
        {
            //**************************************************//
            string sqlFilter = " 1=1 ";
            if (obj != null)
            {
                foreach (var q in (JObject)obj)
                {
                    if (q.Key == "ApproveFlag")
                    {
                        // An empty value adds no condition. The value "1" asks for
                        // RequireValidateMacAddr "0" and any other value asks for "1", so the
                        // flag's meaning is inverted.
                        if (BaseUtil.VarToStr(q.Value) != "")
                            SqlUtil.AndQSame(ref sqlFilter, "a.RequireValidateMacAddr", BaseUtil.VarToStr(q.Value) == "1" ? "0" : "1");
                    }
                    else if (q.Key == "BothId")
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(q.Value));
                    }
                    else if (q.Key == "Memo")
                    {
                        // Memo maps to the AuthMemo column with no alias prefix, unlike the other
                        // branches.
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "AuthMemo", BaseUtil.VarToStr(q.Value));
                    }
                    else if (IsSafeFieldName(q.Key))
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + q.Key, BaseUtil.VarToStr(q.Value));
                    }
                }
            }
            //**************************************************//
            return sqlFilter;
        }
        protected string OnTreeFilter1(dynamic obj)
        {
            //**************************************************//
            string sqlFilter = "";
            foreach (var q in (JObject)obj)
            {
                if (q.Key == "Id")
                {
                    // The tree node selects operators by the branch their authorization belongs to
                    // (AuthBelongBranchId).
                    sqlFilter = string.Format(" and a.AuthBelongBranchId='{0}' ", EscapeSql(q.Value));
                }
            }
            return sqlFilter;
        }
        protected object OnGetData1(EntityParams pm)
        {
            // Restricts the list to operators with Status 1 whose authorization branch is one of
            // the session user's branches.
            pm.SqlFilter += " and a.Status=1 and a.AuthBelongBranchId in (select * from Sys_Fn_Select_OperatorBranch('" + Sess.User.ID + "')) ";
            List<Operator> li = OperatorBiz.Proxy.ListByParams(pm);
            // The total is set to the number of returned operators whose RequireValidateMacAddr
            // reads "0".
            pm.PagerInfo.SetRecordCount(li.Count(p => BaseUtil.VarToStr(p.RequireValidateMacAddr) == "0"));//分页加过滤后的结果
            return li;
        }

        /// <summary>
        /// 人工授权设备管理
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public PagedList<SysBranch> GetListData2(dynamic obj)
        {
            var pagedList = new PagedList<SysBranch>();
            EntityParams pm = new EntityParams();
            //**************************************************//
            PagerInfo pagerInfoObj = new PagerInfo();
            // Converts the 1-based page number from the client to the 0-based ActiveIndex, as in
            // GetListData1.
            pagerInfoObj.ActiveIndex = (int)obj.ActiveIndex.Value - 1;
            pagerInfoObj.PageSize = (int)obj.PageSize.Value;
            pm.PagerInfo = pagerInfoObj;
            string sqlFilter = "";
            //**************************************************//
            sqlFilter = this.OnSqlFilter2(obj.QueryParam);
            //**************************************************//
            if (obj.TreeParam != null)
            {
                // The query filter is built first, so this fragment can start with " and ".
                sqlFilter += this.OnTreeFilter2(obj.TreeParam);
            }
            pm.PagerInfo = pagerInfoObj;
            pm.SqlFilter = sqlFilter;
            var dataList = this.OnGetData2(pm);
            pagedList.DataList = dataList;
            pagedList.TotalCount = ((PagerInfo)pm.PagerInfo).GetRecordCount();
            //**************************************************//
            return pagedList;
        }

        protected string OnSqlFilter2(dynamic obj)
        {
            //**************************************************//
            string sqlFilter = " 1=1 ";
            if (obj != null)
            {
                foreach (var q in (JObject)obj)
                {
                    if (q.Key == "ApproveFlag")
                    {
                        if (BaseUtil.VarToStr(q.Value) != "")
                            SqlUtil.AndQSame(ref sqlFilter, "UnionPayFlag", BaseUtil.VarToStr(q.Value) == "1" ? "0" : "1");
                    }
                    else if (q.Key == "BothId")
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(q.Value));
                    }
                    else if (q.Key == "Memo")
                    {
                        // Unlike OnSqlFilter1, Memo here is prefixed with alias "a".
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a.AuthMemo", BaseUtil.VarToStr(q.Value));
                    }
                    else if (IsSafeFieldName(q.Key))
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + q.Key, BaseUtil.VarToStr(q.Value));
                    }
                }
            }
            //**************************************************//
            return sqlFilter;
        }
        protected string OnTreeFilter2(dynamic obj)
        {
            //**************************************************//
            string sqlFilter = "";
            foreach (var q in (JObject)obj)
            {
                if (q.Key == "Id")
                {
                    // The tree node selects exactly that branch by its own Id, not its children.
                    sqlFilter = string.Format(" and a.Id='{0}' ", EscapeSql(q.Value));
                }
            }
            return sqlFilter;
        }
        protected object OnGetData2(EntityParams pm)
        {
            // Keeps only branches with a non-empty AuthBelongOperId that are among the session
            // user's branches.
            pm.SqlFilter += " and  isnull(a.AuthBelongOperId,'')!='' and a.Id in (select * from Sys_Fn_Select_OperatorBranch('" + Sess.User.ID + "')) ";
            List<SysBranch> li = SysBranchBiz.Proxy.ListByParams(pm);
            // The total is the number of returned branches whose UnionPayFlag reads "0".
            pm.PagerInfo.SetRecordCount(li.Count(p => BaseUtil.VarToStr(p.UnionPayFlag) == "0"));//分页加过滤后的结果
            return li;
        }

        /// <summary>
        /// 获得站点授权申请数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public PagedList GetListData3(Object obj)
        {
            var pagedList = new PagedList();
            AuthListAnalysis analysis = AuthUtil.GetAuthListAnalysis(null);
            // Store-site rows come from the license analysis and not from the database.
            List<StoreSiteRespData> data = analysis.GetStoreSiteRespData();
            AuthAnalysisResult<string> result = analysis.ValidateAuthCount(0, "", "");
            List<object> list = new List<object>();
            foreach (StoreSiteRespData d in data) {
                // A store id with no matching branch is skipped, so the list can hold fewer rows
                // than the analysis returned.
                if (BranchBiz.Proxy.IsExistId(d.AuthStoreId))
                { 
                    Branch t=BranchBiz.Proxy.Load(d.AuthStoreId);
                    // Each row is sent as col1 (store id), col2 (branch name) and col3 (the
                    // store's authorized site count).
                    list.Add(new
                    {
                        col1 = d.AuthStoreId,
                        col2 = t.Name,
                        col3 = d.AuthSiteCount
                    });
                }
            }
            pagedList.DataList = list;
            // The total is the RealValue from the license validation, not the number of rows built
            // above, so the two can differ.
            pagedList.TotalCount = BaseUtil.VarToInt(result.RealValue);
            //**************************************************//
            return pagedList;
        }

        private static string EscapeSql(object value)
        {
            // Doubles single quotes so the value stays inside a quoted SQL literal, for example
            // a'b becomes a''b. Convert.ToString turns null into an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }

        private static bool IsSafeFieldName(string name)
        {
            // Accepts only a non-empty run of word characters: "Name" passes, while "a.Name" or
            // "x;y" fails.
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, @"^\w+$");
        }
    }
}
