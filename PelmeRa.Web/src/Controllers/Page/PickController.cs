/*
 * Serves paged pick-list data for entity type T over Web API actions. A dynamic JSON request
 * becomes paging info and a SQL filter, and a service client created for EntityType supplies the
 * rows and the total count. Loads by one id or by many ids both go through OnGetDataById. The
 * virtual On* hooks let subclasses change filtering, loading and the unique-batch flag. Results
 * may be a DataTable or a List<T>, and callers branch on the runtime type name.
 */
using LanteTec.Model;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;
namespace PelmeRa.Web.Controllers.Page
{
    public class PickController<T> : PickController
        where T : Entity
    {
        /// <summary>
        /// Supplies the generic argument as the entity type that EntityType and the service client
        /// calls are built from.
        /// </summary>
        protected override Type DoGetEntityType()
        {
            return typeof(T);
        }

        [AcceptVerbs("Get", "Post")]
        public PagedList GetListData(dynamic obj)
        {
            PagedList pagedList = new PagedList();

            EntityParams pm = new EntityParams();
            // The client sends a 1-based page number, so page 1 becomes ActiveIndex 0.
            pm.PagerInfo = new PagerInfo { ActiveIndex = (int)obj.ActiveIndex.Value - 1, PageSize = (int)obj.PageSize.Value };
            string paramFieldName = "";
            if (obj.Param != null && obj.Param.FieldName != null && BaseUtil.VarToStr(obj.Param.FieldName) != "")
            {
                paramFieldName = BaseUtil.VarToStr(obj.Param.FieldName);
            }

            // A FieldName in QueryParam wins over one in Param, and paramFieldName is never null,
            // so it falls back to an empty string.
            pm.FieldName = obj.QueryParam.FieldName ?? paramFieldName ?? "";
            pm.FieldValue = obj.QueryParam.FieldValue ?? "";
            // Single quotes are doubled, so O'Neil becomes O''Neil before the value goes to the
            // query layer.
            pm.FieldValue = pm.FieldValue.Replace("'", "''");
            pm.FieldName = pm.FieldName.Trim();
            pm.FieldValue = pm.FieldValue.Trim();
            // Tree filter clauses are appended after the query filter, so both narrow the same
            // result set.
            string whereSql = OnSqlFilter(obj.QueryParam, obj.Param);
            if (obj.TreeParam != null)
                whereSql += OnTreeFilter(obj.TreeParam);
            pm.SqlFilter = whereSql;
            pm.Param = obj.Param;

            WebGlobal.CreateSvcClient(EntityType);
            pagedList.IsUniqueBatchItem = OnValidateUniqueBatchItem(pm);
            pagedList.DataList = OnGetData(pm);
            // The count is read after OnGetData has run with this same pm and PagerInfo.
            pagedList.TotalCount = pm.PagerInfo.GetRecordCount();
            return pagedList;
        }
        /// <summary>
        /// 传入的查询参数进行model赋值
        /// </summary>
        /// <param name="queryParam">查询参数</param>
        /// <param name="param">额外参数</param>
        /// <returns></returns>
        protected virtual string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            // The always-true seed lets each AndQDoubleLike call add its clause after it.
            string sqlFilter = " 1=1 ";
            if (queryParam != null)
            {
                foreach (KeyValuePair<string, JToken> q in (JObject)queryParam)
                {
                    // FieldName and FieldValue are skipped because they already travel in
                    // pm.FieldName and pm.FieldValue rather than as column filters.
                    if (!IsColumnName(q.Key) || q.Key == "FieldName" || q.Key == "FieldValue")
                        continue;
                    SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + q.Key, BaseUtil.VarToStr(q.Value));
                }
            }
            return sqlFilter;
        }
        protected virtual string OnTreeFilter(dynamic obj)
        {
            string treeFilter = "";
            foreach (KeyValuePair<string, JToken> kvp in (JObject)obj)
            {
                if (!IsColumnName(kvp.Key))
                    continue;
                SqlUtil.AndQDoubleLike(ref treeFilter, "a." + kvp.Key, BaseUtil.VarToStr(kvp.Value));
            }
            return treeFilter;
        }
        /// <summary>
        /// Only letters, digits and underscores pass, so keys like a.Name or Name desc are skipped
        /// rather than joined to the a. prefix.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                    return false;
            }
            return true;
        }
        protected virtual bool OnValidateUniqueBatchItem(EntityParams pm)
        {
            return false;
        }
        protected virtual Object OnGetData(EntityParams pm)
        {
            return WebGlobal.CreateSvcClient(EntityType).ListByParams(pm);
        }

        [AcceptVerbs("Post")]
        public Object GetDataById(dynamic obj)
        {
            return OnGetDataById(obj.QueryParam, obj.Param);
        }
        protected virtual Object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            return WebGlobal.CreateSvcClient(EntityType).Load(id);
        }

        [AcceptVerbs("Post")]
        public Object GetDataByIds(dynamic obj)
        {
            return OnGetDataByIds(obj);
        }
        public virtual Object OnGetDataByIds(dynamic obj)
        {
            // Ids are separated by semicolons, so 3;7;9 causes three loads.
            string idText = obj.Param.Ids;
            String[] ids = idText.Split(';');
            Type objType = null;
            DataTable dt = new DataTable();
            List<T> ts = new List<T>();
            for (int i = 0; i < ids.Count(); i++)
            {
                // The shared QueryParam is overwritten each pass, so after the loop it holds the
                // last id.
                obj.QueryParam.Id = ids[i];//引用类型修改不同的Id值.返回datatable的时候一定要注意
                object loadedData = OnGetDataById(obj.QueryParam, obj.Param);
                if (i == 0)
                {
                    objType = loadedData.GetType();
                    // The first result decides the output shape for all ids. A DataTable becomes
                    // the base table, and anything else is cast to T.
                    if (objType.Name == "DataTable")//objType是什么类型
                    {
                        dt = (DataTable)loadedData;
                    }
                    else
                    {
                        ts.Add((T)loadedData);//每行载入的应该是object
                    }
                }
                else
                {
                    if (objType != null && objType.Name == "DataTable")
                    {
                        // Only the first row of each later table is copied, and its ItemArray must
                        // match the first table's columns.
                        dt.Rows.Add(((DataTable)loadedData).Rows[0].ItemArray);
                    }
                    else
                    {
                        ts.Add((T)loadedData);
                    }
                }
            }            
            if (objType != null && objType.Name == "DataTable")
            {
                return dt;
            }
            return ts;
        }

        [AcceptVerbs("Post")]
        public Object GetEditData(dynamic obj)
        {
            // Runs the normal paged query first, just to see how many rows match.
            PagedList pageList = GetListData(obj);
            bool isOne = false;
            if (pageList.DataList.GetType().Name == "DataTable")
            {
                if (((DataTable)pageList.DataList).Rows.Count == 1)
                {
                    isOne = true;
                }
            }
            else if (((List<T>)pageList.DataList).Count == 1)
            {
                isOne = true;
            }

            if (isOne)//自动载入
            {
                List<T> ts = new List<T>();
                // With exactly one match, the entity is reloaded by the Id in QueryParam.
                // Non-DataTable results are wrapped in a one-item list, so the shape matches the
                // multi-row case.
                Object loadedData = OnGetDataById(obj.QueryParam, obj.Param);
                if (loadedData.GetType().Name == "DataTable")
                {
                    return loadedData;
                }
                ts.Add((T)loadedData);
                return ts;
            }
            else
            {
                return pageList.DataList;
            }
        }
    }
}
