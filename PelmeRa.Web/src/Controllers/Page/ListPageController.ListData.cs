/*
 * Builds one page of list data for the controller's entity type from a dynamic request object. It
 * reads paging from the request and joins the query, column and tree filters into one SQL filter
 * string. It then fetches the page and its totals through overridable hooks. When paging sums are
 * off and the hooks give no totals, it asks the service client for statistics over the requested
 * columns.
 */
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using ZalvoRa.Core;
using GalvaVio.Web;
using LanteTec.Model;

namespace PelmeRa.Web.Controllers.Page
{
    /// <summary>
    /// ListPage页类
    /// </summary>
    public partial class ListPageController<T> : ListPageController where T : Entity
    {
        #region GetListData

        /// <summary>
        /// 取列表数据
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Get", "Post")]
        public PagedList<T> GetListData(dynamic obj)
        {
            PagedList<T> rs = new PagedList<T>();

            EntityParams parameters = CreateParams();

            PagerInfo pg = new PagerInfo();
            // ActiveIndex arrives one-based and is stored zero-based, so a request with
            // ActiveIndex 3 gives index 2.
            pg.ActiveIndex = (int)obj.ActiveIndex.Value - 1;
            pg.PageSize = (int)obj.PageSize.Value;
            //--------------------------------------------------
            SvcClient svc = WebGlobal.CreateSvcClient(EntityType);
            // The column and tree pieces are appended to this text in order, so each hook must
            // return text that can be joined directly after the previous piece.
            string sqlFilterA = this.OnSqlFilter(obj.QueryParam);

            if (obj.filterColumns != null)
            {
                //列过滤器
                List<ReportCondiItem2> filterColumns = JsonConvert.DeserializeObject<List<ReportCondiItem2>>(obj.filterColumns.ToString());
                List<ReportCondiItem2> columnFilters = svc.GetSqlColumnFilter(parameters, filterColumns);
                sqlFilterA += this.OnSqlColumnFilter(columnFilters);
            }

            if (obj.TreeParam != null)
            {
                sqlFilterA += this.OnTreeFilter(obj.TreeParam);
            }
            //--------------------------------------------------
            string orderBy = obj.OrderBy != null ? obj.OrderBy.Value : "";
            // Only letters, digits, underscores, dots, brackets, whitespace and commas pass the
            // pattern; any other value leaves OrderBy as CreateParams set it.
            if (!string.IsNullOrEmpty(orderBy) && Regex.IsMatch(orderBy, @"^[\w\.\[\]\s,]+$"))
            {
                parameters.OrderBy = orderBy;
            }

            parameters.PagerInfo = pg;
            parameters.SqlFilter = sqlFilterA; //附加额外的过滤语句


            var data = this.OnGetData(parameters);

            rs.TotalData = this.OnGetTotalData(parameters, data); //填充数据统计
            rs.DataList = data;
            rs.TotalCount = parameters.PagerInfo.GetRecordCount();

            // Fallback statistics run only when IsPagingSum is present and false and
            // OnGetTotalData returned null.
            if (obj.IsPagingSum != null && !obj.IsPagingSum.Value && rs.TotalData == null)
            {
                if (obj.NeedStatisticsColumns != null)
                {
                    List<StatisticsFieldModel> statisticsFieldList = this.GetStatisticsField(obj.NeedStatisticsColumns);
                    if (statisticsFieldList.Count > 0)
                    {
                        // The combined filter is set again so the statistics use the list's filter
                        // even if OnGetData changed parameters.SqlFilter.
                        parameters.SqlFilter = sqlFilterA;
                        DataTable dt2 = svc.GetStatisticsParams(parameters, statisticsFieldList);
                        rs.TotalData = dt2;
                    }

                }
            }
            return rs;
        }

        #endregion
    }
}
