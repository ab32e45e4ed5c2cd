#define CS4

using PelmeRa.Web.Models;
using PelmeRa.Model;
using LanteTec.Model;
using GalvaVio.Web;
using LanteTec.Bll;
using MireLio.BLL;
#if CS4
using ZalvoRa.Core;
#endif
using System;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Net.Http.Headers;
using System.Linq;
using System.Linq.Expressions;
using TellaVan.Model;
using BelneFen;

namespace PelmeRa.Web.Controllers.Page
{
    public partial class ListPageController<T> : ListPageController where T:LanteTec.Model.Entity
    {
        /// <summary>
        /// 大数据量Json返回，用来代替系统返回JsonResult
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public JsonResult LargeJson(object data)
        {
            return new JsonResult()
            {
                Data = data,
                MaxJsonLength = int.MaxValue
            };
        }
        /// <summary>
        /// 大数据量Json返回，用来代替系统返回JsonResult
        /// </summary>
        /// <param name="data"></param>
        /// <param name="behavior"></param>
        /// <returns></returns>
        public JsonResult LargeJson(object data, JsonRequestBehavior behavior)
        {
            return new JsonResult()
            {
                Data = data,
                JsonRequestBehavior = behavior,
                MaxJsonLength = int.MaxValue
            };
        }
        //----------------------------------------
        protected virtual string OnSqlFilter(dynamic obj)
        {
            string sqlFilter = " 1=1 ";
            if (obj != null)
            {
                for (int i = 0; i < ((JObject)(obj)).Count; i++)
                {
                    SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + ((JObject)(obj)).ElementAt(i).Key, ((JObject)(obj)).ElementAt(i).Value.VarToStr());//自动设置最外层（多级下是最后一级，因为是反向排序的）根据标题搜索（这样设置主要用在类似新闻通知这类含有标题字段的表上，对其他表没什么用，因此需要MyController里面重写OnSqlFilter函数进行过滤）
                }
            }
            return sqlFilter;
        }
        protected virtual string OnSqlColumnFilter(List<ReportCondiItem2> FilterParam)
        {
            string sqlFilter = " ";
            if (FilterParam != null)
            {
                foreach (ReportCondiItem2 filterColumn in FilterParam)
                {
                    if (filterColumn.IsFilterField)
                    {
                        string fieldname = filterColumn.ParamName;
                        string sqlItemFilter = null;
                        if (filterColumn.Operator.ToString() != "")
                        {
                            if (filterColumn.ParamType == "enum" && fieldname.Contains("expression:"))
                            {
                                sqlItemFilter = string.Format(@"{0}", fieldname.Replace("expression:", " "));
                            }
                            else if (filterColumn.ParamType == "number" && fieldname.Contains("expression:"))
                            {
                                sqlItemFilter = string.Format(@"{0} {1} '{2}'", fieldname.Replace("expression:", " "), filterColumn.Operator.ToString(), (filterColumn.DefaultValue ?? "").Replace("'", "''"));
                            }
                            else if (filterColumn.Operator.ToString() == "IS NULL" || filterColumn.Operator.ToString() == "IS NOT NULL")
                            {
                                sqlItemFilter = string.Format(@"{0} {1}", fieldname, filterColumn.Operator.ToString());
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(filterColumn.DefaultValue))
                                    continue;
                                string value = filterColumn.DefaultValue.Replace("'", "''");
                                if (filterColumn.Operator.ToString() == "LIKE" || filterColumn.Operator.ToString() == "NOT LIKE")
                                {
                                    sqlItemFilter = string.Format(@"{0} {1} '%{2}%'", fieldname, filterColumn.Operator.ToString(), value);
                                }
                                else if (filterColumn.Operator.ToString() == "Begin Like")
                                {
                                    sqlItemFilter = string.Format(@"{0} Like '{1}%'", fieldname, value);
                                }
                                else if (filterColumn.Operator.ToString() == "End Like")
                                {
                                    sqlItemFilter = string.Format(@"{0} Like '%{1}'", fieldname, value);
                                }
                                else if (filterColumn.ParamType == "date")
                                {
                                    if (filterColumn.Operator.ToString() == "=")
                                    {
                                        sqlItemFilter = string.Format(@"CONVERT(varchar(100), {0}, 23) {1} '{2}'", fieldname, filterColumn.Operator.ToString(), value);
                                    }
                                    else
                                    {
                                        sqlItemFilter = string.Format(@"{0} {1} '{2}'", fieldname, filterColumn.Operator.ToString(), value);
                                    }
                                }
                                else if (filterColumn.ParamType == "datetime")
                                {
                                    if (filterColumn.Operator.ToString() == "=")
                                    {
                                        sqlItemFilter = string.Format(@"CONVERT(varchar(100), {0}, 20) {1} '{2}'", fieldname, filterColumn.Operator.ToString(), value);
                                    }
                                    else
                                    {
                                        sqlItemFilter = string.Format(@"{0} {1} '{2}'", fieldname, filterColumn.Operator.ToString(), value);
                                    }
                                }
                                else
                                {
                                    sqlItemFilter = string.Format(@"{0} {1} '{2}'", fieldname, filterColumn.Operator.ToString(), value);
                                }
                            }
                            if (!string.IsNullOrEmpty(sqlItemFilter))
                            {
                                sqlFilter = StrUtil.Link(sqlFilter, " and ", sqlItemFilter);
                            }
                        }
                    }
                }
            }
            return sqlFilter;
        }
        protected virtual string OnTreeFilter(dynamic obj)
        {
            string sqlFilter = "";
            for (int i = 0; i < ((JObject)(obj)).Count; i++)
            {
                SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + ((JObject)(obj)).ElementAt(i).Key, ((JObject)(obj)).ElementAt(i).Value.VarToStr());//自动设置最外层（多级下是最后一级，因为是反向排序的）根据标题搜索（这样设置主要用在类似新闻通知这类含有标题字段的表上，对其他表没什么用，因此需要MyController里面重写OnSqlFilter函数进行过滤）
            }
            return sqlFilter;
        }
        protected virtual object OnGetData(EntityParams pm)
        {
            return WebGlobal.CreateSvcClient(EntityType).ListByParams(pm);
        }
        //----------------------------------------
        /// <summary>
        /// 读取一个实体，返回含实体对象和权限对象的PageModel对象
        /// </summary>
        /// <param name="obj">根据对象中的Id读取</param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Post")]
        public PageModel DoLoadEntity(dynamic obj)
        {
            string id = obj.id;
            T entity = LoadEntity(id);
            OnLoadEntity(entity);

            var model = new PageModel();
            model.Entity = entity;
            //加载功能权限数据
            Power = GetLoadPower();
            model.PowerItem = Power;

            //最终需要返回的页面数据
            model.Page = OnLoadPage(entity);
            //是否单据审批，是的话，有权限的人看到是否单据是审批中状态
            model.IsMultiApprove = CheckUseMultiApproveMode(id);
            if (model.IsMultiApprove)
            {
                //判断单据是否可以审核，用于单据明细中编辑按钮的显示控制
                MultiApproveAuth approveAuth = SheetIfCanApproveInFlow(id);
                model.IsMultiApproveAuth = approveAuth.IsMultiApproveAuth;
                model.IsPreApprove = approveAuth.IsPreApprove;
            }
            return model;
        }
        protected virtual T LoadEntity(string id)
        {
            return (T)WebGlobal.CreateSvcClient(EntityType).Load(id);
        }
        protected virtual void OnLoadEntity(T entity)
        { }
        protected virtual object OnLoadPage(T entity)
        {
            return new object();
        }
        protected virtual object OnLoadListPage()
        {
            return new object();
        }
        //----------------------------------------
        /// <summary>
        /// 进入后先读取列表页
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Post")]
        public object LoadListPage()
        {
            var model = new ListPageModel();
            //加载功能权限数据
            Power = GetLoadPower();
            model.PowerItem = Power;

            //最终需要返回的页面数据
            model.PageModel = OnLoadListPage();
            return model;
        }
        //----------------------------------------
        /// <summary>
        /// 保存实体，权限校验，向日志记录器添加条目，获取执行结果信息（成功/异常）
        /// </summary>
        /// <param name="entity">传入的实体</param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Post")]
        public ObjResult DoSaveEntity(T entity)
        {
            //前置审核
            PreApprove(entity);

            ObjResult result = OnValidate(entity);
            if (result.Status == 0)
            {
                result.Data=entity;
                return result;//如果服务端验证不通过就返回
            }
            var svc = WebGlobal.CreateSvcClient(EntityType);//调用工厂生产一个服务器端对象
            OnSaveEntity(entity);

            //获取页面名，优先从实体的pagename判断
            string pageName = entity.PageName;
            if (string.IsNullOrEmpty(pageName))
            {
                object[] attrs = EntityType.GetCustomAttributes(typeof(DescAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    pageName = (attrs[0] as DescAttribute).Script;
                }
            }
            //添加到日志
            if (entity.IsNewEntity)//如果为新创建对象
            {
                //记录日志,新创建的记录和保存修改的记录不同，无差异
                if (typeof(T) != typeof(BranchManageScope) && typeof(T) != typeof(DCBranchRelation)
                    && typeof(T) != typeof(PelmeRa.Model.SupSettle) && typeof(T) != typeof(PelmeRa.Model.ConsignSupSettle)
                    && typeof(T) != typeof(PelmeRa.Model.AlliedSupSettle) && typeof(T) != typeof(PelmeRa.Model.AlliedShopSettle)
                    && typeof(T) != typeof(PelmeRa.Model.Account.CustSettle) && typeof(T) != typeof(PelmeRa.Model.Account.VipSettle)
                    )
                {
                    var pk = GetPkValue(entity);
                    string keyValue = pk == null ? "" : pk.ToString();

                    if (typeof(T) == typeof(PelmeRa.Model.Supplier) || !IsSheet(entity))
                    {
                        Share.Log(pageName, string.Format("新增{0}[{1}]", pageName, keyValue));
                    }
                    else
                    {
                        var log = string.Format("新增{0}{1}", pageName, entity.EncodedTitle);
                        Share.Log(pageName, log);
                    }
                }
            }
            //记录日志,新创建的记录和保存修改的记录不同，有差异字段的只记录差异字段
            else
            {
                if (typeof(T) != typeof(BranchManageScope) && typeof(T) != typeof(DCBranchRelation))
                {
                    if (typeof(T) == typeof(PelmeRa.Model.Supplier) || !IsSheet(entity))
                    {
                        LogUpdate(entity, pageName);
                    }
                    else
                    {
                        var log = string.Format("修改{0}{1}", pageName, entity.EncodedTitle);
                        Share.Log(pageName, log);
                    }
                }
            }

            if (entity.IsNewEntity)
            {
                svc.Insert(entity);
            }
            else
            {
                svc.Update(entity);
            }
            result.Data = entity;
            OnSaveAfter(entity);
            return result;
        }
        public bool IsSheet(T entity)
        {
            return entity.GetChildrenList() != null;//暂且用是否有child确定是单据
        }
        public object GetPkValue(object entity)
        {
            // 主键
            PropertyInfo[] pinfos = entity.GetType().GetProperties();
            foreach (var pinfo in pinfos)
            {
                object[] attrs = pinfo.GetCustomAttributes(typeof(PKAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    return pinfo.GetValue(entity, null);
                }
            }
            return null;
        }
    }
}
