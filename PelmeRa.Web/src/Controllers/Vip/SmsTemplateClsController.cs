/*
 * Serves a tree-shaped management page for SMS template categories by overriding hooks of a
 * generic tree page controller. The hooks build SQL filter fragments for the tree and grid
 * queries, check new and edited categories, and load the templates belonging to one category.
 * Every filter fragment built here ends with the clause from OpenYs, which hides certain category
 * ids depending on the system value "Retail_OpenYs". A new category's code must be exactly two
 * characters longer than its parent's code, so code length follows tree depth.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.SMS;
using PelmeRa.Model;
using PelmeRa.Model.SMS;
using PelmeRa.Web.Models;
using GalvaVio.Web;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Vip
{
    public class SmsTemplateClsController : PelmeRa.Web.Controllers.Page.TreePageController<PelmeRa.Model.SMS.SmsTemplateCls>
    {
        /// <summary>
        /// Function id handed to the base page controller for this page.
        /// </summary>
        protected override string GetFuncId()
        {
            return "1402";
        }

        public override System.Data.DataTable GetTreeData(object obj)
        {
            // Root level only: isnull turns a null ParentId into '' so that both null and empty
            // parents match.
            string filter = "  and isnull(a.ParentId,'')='' ";
            filter += this.OpenYs();
            return PelmeRa.Bll.EntityBiz<SmsTemplateClsBiz, PelmeRa.Model.SMS.SmsTemplateCls>.Proxy
                .ListForTree(filter);
        }

        /// <summary>
        /// Restricts the tree to the ids returned by ListModule when the id has length 2 or 4; any
        /// other length applies no id restriction, leaving only the OpenYs exclusions.
        /// </summary>
        public override DataTable GetTreeData(string id)
        {
            string idStr = "";
            string filter = "";
            //二级以上传入的为2个字符(4也是)
            if (id.Length == 2 || id.Length == 4)
            {
                DataTable tsc1 = PelmeRa.Bll.EntityBiz<SmsTemplateClsBiz, PelmeRa.Model.SMS.SmsTemplateCls>.Proxy.ListModule(id);
                if (tsc1.Rows.Count > 0)
                {
                    for (int tsc1r = 0; tsc1r < tsc1.Rows.Count; tsc1r++)
                    {
                        // Each Id is passed through GetSQLValue and followed by a comma, e.g. rows
                        // x and y build "x,y," before trimming.
                        idStr = idStr + ZalvoRa.Core.SqlUtil.GetSQLValue(tsc1.Rows[tsc1r]["Id"].ToString()) + ",";
                    }
                    // Drops the trailing comma; this branch only runs when at least one row was
                    // added, so the string is never empty here.
                    idStr = idStr.Substring(0, idStr.Length - 1);
                }
                else
                {
                    // With no rows the IN list still gets one value, so the generated SQL never
                    // reads "in()".
                    idStr = "''";
                }
                filter = string.Format(" and a.Id in({0})", idStr);
            }
            else
            {
                filter = " and 1=1 ";
            }
            filter += this.OpenYs();
            return PelmeRa.Bll.EntityBiz<SmsTemplateClsBiz, PelmeRa.Model.SMS.SmsTemplateCls>.Proxy
                .ListForTree(filter);
        }
        protected override string OnTreeFilter(dynamic obj)
        {
            string filter = "";

            #region 树型过滤排除
            // The dynamic argument is treated as a JSON object; only its "Id" property is used.
            // "%" is appended to that value, so the Id acts as a code prefix that selects a node
            // and its descendants. Without an "Id" property only the OpenYs clause is returned.
            foreach (var q in (Newtonsoft.Json.Linq.JObject)obj)
            {
                if (q.Key == "Id")
                {
                    filter = @" and  (a.Id like " + ZalvoRa.Core.SqlUtil.GetSQLValue(q.Value + "%") + ") ";
                }
            }

            #endregion
            filter += this.OpenYs();
            return filter;
        }


        protected override string OnSqlFilter(dynamic obj)
        {
            // Starts from " 1=1 " so that each condition added by AndQDoubleLike can be appended
            // to a valid expression.
            string filter = " 1=1 ";
            //生成查询语句
            if (obj.Id != null && obj.Id.Value != "")
            {
                ZalvoRa.Core.SqlUtil.AndQDoubleLike(ref filter, "a.Id", ZalvoRa.Core.BaseUtil.VarToStr(obj.Id.Value));
            }
            if (obj.Name != null && obj.Name.Value != "")
            {
                ZalvoRa.Core.SqlUtil.AndQDoubleLike(ref filter, "a.Name", ZalvoRa.Core.BaseUtil.VarToStr(obj.Name.Value));
            }
            filter += this.OpenYs();
            return filter.ToString();
        }

        /// <summary>
        /// By default only S403 is hidden. When Retail_OpenYs is "1", S203, S4 and S3 are hidden
        /// instead, and S403 is no longer excluded.
        /// </summary>
        private string OpenYs()
        {
            string filter = "   and a.Id <> 'S403' ";
            if (DataBiz<MiscBiz>.Proxy.GetSystemValue("Retail_OpenYs", "") == "1")
            {
                filter = " and a.Id not in('S203','S4','S3')";
            }
            return filter;
        }




        /// <summary>
        /// 载入实体对象数据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override object OnLoadPage(PelmeRa.Model.SMS.SmsTemplateCls entity)
        {
            // Passes no classId, so the entity's own Id selects the category.
            return this.OnLoadingSmsTemplateList(entity);
        }
        /// <summary>
        /// 实体对象数据验证函数
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(PelmeRa.Model.SMS.SmsTemplateCls entity)
        {
            // Status stays 0 until every check passes; each failed check returns early with its
            // message.
            ObjResult or = new ObjResult();
            or.Status = 0;
            if (entity.IsNewEntity)
            {
                #region new Entity
                bool b1 = PelmeRa.Bll.EntityBiz<SmsTemplateClsBiz, PelmeRa.Model.SMS.SmsTemplateCls>.Proxy.IsExistId(entity.Id);

                if (b1)
                {
                    or.Msg = "模板编码已经存在！";
                    return or;
                }

                // Also rejects the case where Id followed by PName matches an existing id.
                if (PelmeRa.Bll.EntityBiz<SmsTemplateClsBiz, PelmeRa.Model.SMS.SmsTemplateCls>.Proxy.IsExistId(entity.Id + entity.PName))
                {
                    or.Msg = "模板编码已经存在！";
                    return or;
                }
                // Example: ParentId "01" with Id "0101" gives 4 - 2 = 2 and passes, while Id "010"
                // fails; a root category has ParentId "" and a two-character Id.
                if (BaseUtil.VarToStr(entity.Id).Length - entity.ParentId.Length != 2)
                {
                    or.Msg = "模板编码每级编码位数为2位";
                    return or;
                }
                string byId = entity.Id;
                string byPId = entity.ParentId;
                // The check ignores case, so both "S" and "s" as the first character are rejected;
                // this is the same prefix the ids hidden by OpenYs carry.
                if (!string.IsNullOrEmpty(byId) && byId.Substring(0, 1).ToUpper() == "S")
                {
                    or.Msg = "类别编码首字母不能指定为‘S’,请重新输入！";
                    return or;
                }
                if (!string.IsNullOrEmpty(byPId) && byPId.Substring(0, 1).ToUpper() == "S")
                {
                    or.Msg = "上级类别编码首字母不能指定为‘S’,请重新输入！";
                    return or;
                }
                #endregion
            }
            else
            {
                #region Old Entity
                // For an edited category, the only check is that it cannot name itself as its
                // parent.
                if (entity.Id == entity.ParentId)
                {
                    or.Msg = "该模板上级编码不能为：" + entity.ParentId;
                    return or;
                }
                #endregion

            }

            or.Status = 1;
            return or;
        }

        /// <summary>
        /// 载入实体对象数据描述
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override void OnLoadEntity(PelmeRa.Model.SMS.SmsTemplateCls entity)
        {
        }

        /// <summary>
        /// 删除数据验证
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult ret = new ObjResult();
            // ValiteDelete returns a message that blocks the delete; a null or empty message means
            // the delete may go ahead.
            ret.Msg = PelmeRa.Bll.EntityBiz<SmsTemplateClsBiz, PelmeRa.Model.SMS.SmsTemplateCls>.Proxy.ValiteDelete(id);
            if (!string.IsNullOrEmpty(ret.Msg))
            {
                ret.Status = 0;
                return ret;
            }

            ret.Status = 1;
            return ret;
        }

        /// <summary>
        /// 增加新实体类预处理
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(PelmeRa.Model.SMS.SmsTemplateCls entity)
        {
            if (entity.IsNewEntity)
            {
                // New categories start at the root with an empty ParentId, which the two-character
                // length rule in OnValidate relies on.
                entity.ParentId = "";
            }
        }

        /// <summary>
        /// 保存实体类对象
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(PelmeRa.Model.SMS.SmsTemplateCls entity)
        {
            if (entity.IsNewEntity)
            {
                // Both flags are set only on creation; saving an existing category leaves its
                // stored values unchanged.
                entity.DeleteFlag = true;
                entity.GroupSendFlag = true;
            }
        }

        /// <summary>
        /// 保存实体对象后处理
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveAfter(PelmeRa.Model.SMS.SmsTemplateCls entity)
        {

        }

        /// <summary>
        /// 自动生成编码
        /// </summary>
        /// <returns></returns>
        [System.Web.Mvc.HttpPost]
        public PelmeRa.Web.Models.ObjResult ExecAutoClsNo(string pId)
        {
            PelmeRa.Web.Models.ObjResult ret = new PelmeRa.Web.Models.ObjResult();
            ret.Status = 0;
            string code = "";
            // A code is generated only for a child of the given parent via GetMaxId(pId, 2);
            // without pId, Code stays empty. Status remains 0 in both cases.
            if (!string.IsNullOrEmpty(pId))//子类
            {
                code = PelmeRa.Bll.EntityBiz<PelmeRa.Bll.SMS.SmsTemplateClsBiz, PelmeRa.Model.SMS.SmsTemplateCls>.Proxy.GetMaxId(pId, 2);
            }
            ret.Code = code;
            return ret;
        }

        /// <summary>
        /// 根据类型Id获取短信模版
        /// </summary>
        /// <param name="classId">类型Id</param>
        /// <returns></returns>
        [System.Web.Mvc.HttpGet]
        public object GetSmsTemplateList(string classId)
        {
            // The classId argument, when not empty, replaces the blank entity's Id in the category
            // lookup.
            PelmeRa.Model.SMS.SmsTemplateCls e = new SmsTemplateCls();
            return this.OnLoadingSmsTemplateList(e, classId);
        }

        /// <summary>
        /// 载入短信模板列表
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public object OnLoadingSmsTemplateList(SmsTemplateCls entity, string classId = "")
        {
            List<PelmeRa.Model.SMS.SmsTemplateCls> clsTemplateList = new List<SmsTemplateCls>();
            // An unsaved entity has no stored category, so it skips the lookup and returns an
            // empty record list.
            if (!entity.IsNewEntity)
            {
                EntityParams entityParams = new EntityParams();
                if (!string.IsNullOrEmpty(classId))
                {
                    // An explicit classId takes precedence over the entity's own Id.
                    entityParams.SqlFilter = "a.Id='" + ZalvoRa.Core.SqlUtil.GetSQLValue(classId) + "'";
                }
                else
                {
                    entityParams.SqlFilter = "a.Id='" + ZalvoRa.Core.SqlUtil.GetSQLValue(entity.Id) + "'";
                }
                clsTemplateList = PelmeRa.Bll.EntityBiz<SmsTemplateClsBiz, PelmeRa.Model.SMS.SmsTemplateCls>.Proxy.ListByParams(entityParams);
            }

            List<PelmeRa.Model.SMS.SmsTemplate> templates = new List<SmsTemplate>();
            // Templates are fetched only when the category exists, using the Id of the first
            // matching category.
            if (clsTemplateList.Count > 0)
            {
                templates = PelmeRa.Bll.EntityBiz<SmsTemplateBiz, SmsTemplate>.Proxy.ListByParams(new EntityParams()
                {
                    SqlFilter = string.Format("  a.SmsTemplateClsId='{0}'", ZalvoRa.Core.SqlUtil.GetSQLValue(clsTemplateList[0].Id))
                });
            }

            // Wraps the templates in a "records" property, sorted by template Id in ascending
            // order.
            return new
            {
                records = templates.OrderBy(i => i.Id).ToList()
            };

        }

    }
}
