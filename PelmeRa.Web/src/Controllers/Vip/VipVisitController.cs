/*
 * Manages member follow-up visit records as a sheet page. It builds the SQL filter text for the
 * list, serves list and detail page data, and has POST actions to load members by id, create
 * visits in bulk, delete visits in bulk and fetch a member's recent sales. Ids arrive as one
 * semicolon-separated string, and empty segments are skipped, so a trailing ";" does no harm. On
 * the detail page, the key points of the visit's theme are paired by position with the visit's
 * stored entries. On save, the key-point results are packed back into "id,value;" text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZalvoRa.Core;
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Bll;
using System.Web.Http;
using PelmeRa.Model.Vip;
using PelmeRa.Bll.Vip;
using PelmeRa.Web.Models;
using System.Data;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using PelmeRa.Bll.DictTable;
using PelmeRa.Web.Controllers.Page;
namespace PelmeRa.Web.Controllers.Vip
{
    public class VipVisitController : SheetPageController<PelmeRa.Model.Vip.VipVisit>
    {
        protected override string GetFuncId()
        {
            return "0631";
        }

        /// <summary>
        /// Builds a WHERE fragment from a JSON object of search fields. It starts from the
        /// always-true " 1=1 " so each SqlUtil helper can append its own AND clause, and a null
        /// object yields just that. Keys match case-sensitively and unknown keys are ignored. Id
        /// and Name go through AndQDoubleLike, the rest through AndQSame. Columns under alias a
        /// belong to the visit row and alias b serves VipName and Mobile.
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            string VarSqlFilter = " 1=1  ";
            if (obj != null)
            {
                foreach (KeyValuePair<string, JToken> kv in (JObject)obj)
                {
                    if (kv.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref VarSqlFilter, "a.Id", BaseUtil.VarToStr(kv.Value));
                    }
                    else if (kv.Key == "Name")
                    {
                        SqlUtil.AndQDoubleLike(ref VarSqlFilter, "a.Name", BaseUtil.VarToStr(kv.Value));
                    }
                    else if (kv.Key == "OperDate")
                    {
                        SqlUtil.AndQSame(ref VarSqlFilter, "a.OperDate", BaseUtil.VarToStr(kv.Value));
                    }
                    else if (kv.Key == "VisitStatus")
                    {
                        SqlUtil.AndQSame(ref VarSqlFilter, "a.VisitStatus", BaseUtil.VarToStr(kv.Value));
                    }
                    else if (kv.Key == "VisitThemeId")
                    {
                        SqlUtil.AndQSame(ref VarSqlFilter, "a.VisitThemeId", BaseUtil.VarToStr(kv.Value));
                    }
                    else if(kv.Key == "VipId")
                    {
                        SqlUtil.AndQSame(ref VarSqlFilter, "a.VipId", BaseUtil.VarToStr(kv.Value));
                    }
                    else if (kv.Key == "VipName")
                    {
                        SqlUtil.AndQSame(ref VarSqlFilter, "b.Name", BaseUtil.VarToStr(kv.Value));
                    }
                    else if (kv.Key == "Mobile")
                    {
                        SqlUtil.AndQSame(ref VarSqlFilter, "b.Mobile", BaseUtil.VarToStr(kv.Value));
                    }
                    else if (kv.Key == "Memo")
                    {
                        SqlUtil.AndQSame(ref VarSqlFilter, "a.Memo", BaseUtil.VarToStr(kv.Value));
                    }
                }

                // A second pass collects the range bounds, which are separate keys from the exact
                // OperDate match above.
                string VarOperDateFromDef = "";
                string VarOperDateToDef = "";
                foreach (KeyValuePair<string, JToken> kv in (JObject)obj)
                {
                    if (kv.Key == "OperDateFrom")
                    {
                        VarOperDateFromDef = kv.Value.ToString();
                    }
                    else if (kv.Key == "OperDateTo")
                    {
                        VarOperDateToDef = kv.Value.ToString();
                    }
                }
                // Missing bounds fall back to wide defaults, so a non-null filter object always
                // adds a date range. For example, with neither bound sent, the range runs from
                // 2000-01-01 to today plus ten years.
                DateTime fromDate = string.IsNullOrEmpty(VarOperDateFromDef) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(VarOperDateFromDef);
                DateTime toDate = string.IsNullOrEmpty(VarOperDateToDef) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(VarOperDateToDef);

                // Both bounds are reduced to yyyy-MM-dd, so any time part sent by the client is
                // dropped.
                SqlUtil.AndQSmallDate(ref VarSqlFilter, "a.operDate", fromDate.ToString("yyyy-MM-dd"), toDate.ToString("yyyy-MM-dd"));
            }
            return VarSqlFilter;
        }

        /// <summary>
        /// Gives the list page its default query range, taken from the logged-in user's sheet query
        /// day settings and passed through as text.
        /// </summary>
        protected override object OnLoadListPage()
        {
            string beginDay = base.user.SheetQueryDaysBegin;
            string endDay = base.user.SheetQueryDaysEnd;
            return new { BeginDate = beginDay, EndDate = endDay };
        }

        [HttpPost]
        public ObjResult GetVipData(vCondi con)
        {
            ObjResult result = new ObjResult
            {
                Status = 0,
                Msg = "",
            };
            List<VipM> vipMs = new List<VipM>();
            // Ids must not be null, because Split is called on it directly.
            string[] vipsArry = con.Ids.Split(';');
            if (vipsArry == null || vipsArry.Length == 0)
            {
                result.Status = 0;
                result.Data = vipMs;
                return result;
            }
            foreach (string vipid in vipsArry)
            {
                if (!string.IsNullOrEmpty(vipid))
                {
                    VipM vipM = VipMBiz.Proxy.Load(vipid);
                    vipMs.Add(vipM);
                }
            }
            if (vipMs != null && vipMs.Count > 0)
            {
                result.Status = 1;
                result.Data = vipMs;
            }
            return result;
        }

        [HttpPost]
        public ObjResult DeleteVisitData(vCondi con)
        {
            ObjResult result = new ObjResult
            {
                Status = 0,
                Msg = "",
            };
            try
            {
                string[] vipVisitIds = con.Ids.Split(';');
                if (vipVisitIds == null || vipVisitIds.Length == 0)
                {
                    result.Status = 0;
                    result.Msg = "请选择一行记录";
                    return result;
                }
                foreach (string flowid in vipVisitIds)
                {
                    if (!string.IsNullOrEmpty(flowid))
                    {
                        // The visit's entries are removed first, then the visit itself, using the
                        // same flow id.
                        VipVisitEntryBiz.Proxy.DeleteEntry(flowid);
                        VipVisitBiz.Proxy.Delete(flowid);
                    }
                }
            }
            catch (Exception e)
            {
                result.Status = 0;
                result.Msg = e.Message;
                return result;
            }
            result.Status = 1;
            return result;
        }

        protected override PowerItem GetLoadPower()
        {
            return base.GetLoadPower();
        }

        [HttpPost]
        public ObjResult SaveVipVisitData(AddCondi con)
        {
            ObjResult result = new ObjResult
            {
                Status = 0,
                Msg = "",
            };
            try
            {
                string[] vipids = con.Ids.Split(';');
                if (vipids == null || vipids.Length == 0)
                {
                    result.Status = 0;
                    result.Msg = "请添加会员";
                    return result;
                }
                if (string.IsNullOrEmpty(con.OperDate))
                {
                    result.Status = 0;
                    result.Msg = "回访日期不能为空";
                    return result;
                }
                if (string.IsNullOrEmpty(con.VipThemeId))
                {
                    result.Status = 0;
                    result.Msg = "回访主题不能为空";
                    return result;
                }
                foreach (string vipid in vipids)
                {
                    if (!string.IsNullOrEmpty(vipid))
                    {
                        VipVisit vipvisit = new VipVisit();
                        vipvisit.VisitThemeId = con.VipThemeId;
                        vipvisit.VipId = vipid;
                        // Every new visit starts with status "0", and the operator and branch come
                        // from the session user.
                        vipvisit.VisitStatus = "0";
                        vipvisit.OperId = Sess.User.ID;
                        // The date is parsed inside the loop. An unparseable date throws on the
                        // first member, before any insert, and the catch below returns the parse
                        // message.
                        vipvisit.OperDate = Convert.ToDateTime(con.OperDate);
                        vipvisit.OperBranchId = Sess.User.OperBranchId;
                        VipVisitBiz.Proxy.Insert(vipvisit);
                    }
                }
            }
            catch (Exception e)
            {
                result.Status = 0;
                result.Msg = e.Message;
                return result;
            }
            result.Status = 1;
            return result;
        }

        protected override System.Object OnLoadPage(PelmeRa.Model.Vip.VipVisit entity)
        {
            DataTable visitType = DictTableBiz.Proxy.GetDict("VisitType", "1=1");
            List<CustomProperty> custProperties = new List<CustomProperty>();
            custProperties = CustomPropertyBiz.Proxy.GetCustomPropertyByTableName("VipProInfo");
            // Property values are only filled when custom properties are defined for VipProInfo.
            // If the member has no extension row yet, one is inserted and every value is shown as
            // "".
            if (custProperties != null && custProperties.Count > 0)
            {
                DataTable vipInfo = CustomPropertyBiz.Proxy.GetVipInfo(entity.VipId);
                int count = vipInfo.Rows.Count;
                if (count == 0)
                {
                    CustomPropertyBiz.Proxy.InsertVipInfo(entity.VipId);
                }
                for (int i = 0; i < custProperties.Count; i++)
                {
                    if (count > 0)
                    {
                        // Reads the first extension row, using each property's Id as the column
                        // name.
                        string value = BaseUtil.VarToStr(vipInfo.Rows[0][custProperties[i].Id]);
                        custProperties[i].Value = value;
                    }
                    else
                    {
                        custProperties[i].Value = "";
                    }
                }
            }

            EntityParams entityParam = new EntityParams();
            // Single quotes in the theme id are doubled so it stays one SQL string literal.
            entityParam.SqlFilter = " a.VisitThemeId = '" + BaseUtil.VarToStr(entity.VisitThemeId).Replace("'", "''") + "'";
            List<VipVisitKeyPoint> keyPoints = new List<VipVisitKeyPoint>();
            keyPoints = VipVisitKeyPointBiz.Proxy.ListByParams(entityParam);
            if (keyPoints != null && keyPoints.Count > 0)
            {
                var ep2 = new EntityParams();
                ep2.SqlFilter = " a.FlowId = " + entity.FlowId.ToString() + "";
                List<VipVisitEntry> visitEntrys = VipVisitEntryBiz.Proxy.ListByParams(ep2);
                // Key points and entries are paired purely by index. An empty or missing result
                // defaults to "2". For example, with 3 key points and 2 stored entries, the third
                // key point gets "2".
                for (int i = 0; i < keyPoints.Count; i++)
                {
                    string keyValue = "";
                    if (visitEntrys != null && visitEntrys.Count > i)
                    {
                        keyValue = visitEntrys.ElementAt(i).KeyPointResult;
                    }
                    if (!string.IsNullOrEmpty(keyValue))
                    {
                        keyPoints[i].Value = keyValue;
                    }
                    else
                    {
                        keyPoints[i].Value = "2";
                    }
                }
            }
            // Default sales-query range for the page: one month back from today through today,
            // both as yyyy-MM-dd.
            string beginMonth = DateTime.Today.AddMonths(-1).ToString("yyyy-MM-dd");
            string endDay = DateTime.Today.ToString("yyyy-MM-dd");
            return new
            {
                VisitType = visitType,
                CustomProperties = custProperties,
                KeyPoints = keyPoints,
                BeginMonth=beginMonth,
                EndDay=endDay,
            };
        }

        /// <summary>
        /// Only an OperName equal to the empty string fails. A null OperName passes, and success
        /// sets Status to 1.
        /// </summary>
        protected override ObjResult OnValidate(VipVisit entity)
        {
            ObjResult result = new ObjResult();

            result.Status = 0;

            if (entity.OperName == "")
            {
                result.Msg = "回访主题不能为空。";
                return result;
            }
            result.Status = 1;
            return result;
        }

        //获取会员最近设定时间段的交易信息
        [HttpPost]
        public ObjResult GetSalesData(QCondition query) 
        {
            // Returns one page of the member's sale flow over whole days, and always reports
            // status 1.
            ObjResult result = new ObjResult
            {
                Status = 0,
                Msg = "",
            };
            DataTable retailRecord = new DataTable();

            // 参数
            QueryRetailParams retailParams = new QueryRetailParams();
            // The member id is decoded with BaseUtil.DecodeKeyAsStr before it is queried.
            retailParams.VipId = BaseUtil.DecodeKeyAsStr(query.VipId);
            retailParams.OperId = Sess.User.ID;
            retailParams.OperBranchId = Sess.User.OperBranchId;
            retailParams.OperSuperGrantFlag = Sess.User.SuperGrantFlag;
            // Times are appended to cover whole days. For example, a begin of "2020-05-01" becomes
            // "2020-05-01 00:00:00" and the same end date becomes "2020-05-01 23:59:59".
            retailParams.BeginDate = query.BeginDate + " 00:00:00";
            retailParams.EndDate = query.EndDate + " 23:59:59";
            retailParams.RptId = "Rm_Query_SaleFlow";

            // 查询
            DataTableRef dataTableRef = new DataTableRef();
            PagerInfo pagerinfo = new PagerInfo();
            // The result is limited to one page of 30 rows.
            pagerinfo.PageSize = 30;
            retailRecord = DataBiz<ReportBiz>.Proxy.GetQueryRetail(pagerinfo, retailParams, dataTableRef);
            result.Status = 1;
            result.Data = retailRecord;
            return result;
        }

        protected override void OnNewEntity(PelmeRa.Model.Vip.VipVisit entity)
        {
        }

        protected override void OnLoadEntity(PelmeRa.Model.Vip.VipVisit entity)
        {
        }

        /// <summary>
        /// Writes the member's extension values first, then stores the visit's key-point results
        /// against its flow id.
        /// </summary>
        protected override void OnSaveEntity(PelmeRa.Model.Vip.VipVisit entity)
        {
            //更新会员扩展
            CustomPropertyBiz.Proxy.UpdateVipInfo(entity.VipId, entity.PropertyListInfo);
            // 明细
            List<VipVisitKeyPoint> entityDetails = JsonConvert.DeserializeObject<List<VipVisitKeyPoint>>(entity.VipVisitKeyPointListInfo);
            // Each key point becomes "Id,Value;". For example, ids K1 and K2 with values 1 and 0
            // give "K1,1;K2,0;". A null or empty list skips InsertEntry, so stored entries are not
            // touched here.
            if (entityDetails != null && entityDetails.Count > 0)
            {
                string detailStr = "";
                foreach (VipVisitKeyPoint extDetail in entityDetails)
                {
                    detailStr = detailStr + extDetail.Id + "," + extDetail.Value + ";";
                }
                VipVisitEntryBiz.Proxy.InsertEntry(entity.FlowId.ToString(), detailStr);
            }

        }

    }

    /// <summary>
    /// Request body for GetSalesData. VipId is an encoded key, and the dates carry no time part
    /// because times are appended on the server.
    /// </summary>
    public class QCondition
    {
        public string VipId { get; set; }
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
    }
    // 接参数
    public class vCondi
    {
        /// <summary>
        /// One or more ids separated by ";".
        /// </summary>
        public string Ids;
    }

    // 接参数
    public class AddCondi
    {
        /// <summary>
        /// Member ids separated by ";". OperDate must parse with Convert.ToDateTime.
        /// </summary>
        public string Ids;
        public string OperDate;
        public string VipThemeId;
    }
}
