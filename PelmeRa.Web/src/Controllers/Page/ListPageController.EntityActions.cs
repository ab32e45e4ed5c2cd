/*
 * Carries out the single-record actions of a generic list page: delete, new, copy, export logging
 * and checks for approved records. Delete runs OnDeleteValidate, then PreApprove, OnDeleteBefore,
 * the service delete, a log entry and OnDeleteAfter. Copy runs OnCopyBefore, OnSaveEntity, a log
 * entry, the service insert and OnSaveAfter. The virtual hooks do nothing or return success by
 * default, so subclasses add rules by overriding them. Each action makes its own service client
 * from EntityType through WebGlobal.CreateSvcClient.
 */
using System;
using System.Web;
using System.Web.Http;
using LanteTec.Model;
using GalvaVio.Web;
using Newtonsoft.Json;
using ZalvoRa.Core;
using PelmeRa.Web.Models;
using log4net;
using System.Reflection;

namespace PelmeRa.Web.Controllers.Page
{
    /// <summary>
    /// ListPageController<T>类，
    /// </summary>
    public partial class ListPageController<T> : ListPageController where T : Entity
    {

        /// <summary>
        /// /保存前的事件
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnSaveEntity(T entity)
        {
        }

        /// <summary>
        /// /保存后的事件
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnSaveAfter(T entity)
        {

        }

        /// <summary>
        /// By default every entity passes: Status 1, Code "200" and an empty message.
        /// </summary>
        protected virtual ObjResult OnValidate(T entity)
        {
            ObjResult result = new ObjResult();
            result.Msg = "";
            result.Code = "200";
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 删除实体
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("GET", "POST")]
        public ObjResult DoDeleteEntity(string id)
        {
            ObjResult result = new ObjResult();
            result = OnDeleteValidate(id);
            // A Status of 0 from validation returns that result and its message unchanged, before
            // any approval check or deletion happens.
            if (result.Status == 0) return result;
            // This throws if the stored record's ApproveFlag is true. The exception reaches the
            // caller, so an approved record is never deleted.
            PreApprove(id);//检测是否审核了
            OnDeleteBefore(id);
            WebGlobal.CreateSvcClient(EntityType).Delete(id);//删除
            //加删除日志
            string sheetName = "";
            // The sheet name is the Script of the first DescAttribute declared on EntityType
            // itself, not on its base types. It stays empty when there is none, and the content
            // then reads like "删除[42]".
            var attrs = EntityType.GetCustomAttributes(typeof(DescAttribute), false);
            if (attrs != null && attrs.Length > 0)
            {
                sheetName = (attrs[0] as DescAttribute).Script;
            }
            // For example, Script "订单主表" with id "A1" gives "删除订单[A1]". The log category keeps the
            // unstripped sheetName.
            string content = string.Format("删除{0}[{1}]", sheetName.Replace("主表", ""), id);
            Share.Log(sheetName, content);
            OnDeleteAfter(id);
            // The validation result is reused, so its Code is kept. Only Msg and Status are reset.
            result.Msg = "";
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// /删除成功后事件
        /// </summary>
        /// <param name="id"></param>
        protected virtual void OnDeleteAfter(string id)
        {
        }

        /// <summary>
        /// /删除前事件
        /// </summary>
        /// <param name="id"></param>
        protected virtual void OnDeleteBefore(string id)
        {
        }

        #region 删除数据前验证

        /// <summary>
        /// /删除数据前验证
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected virtual ObjResult OnDeleteValidate(string id)
        {
            // By default any id may be deleted.
            ObjResult result = new ObjResult();
            result.Msg = "";
            result.Code = "200";
            result.Status = 1;
            return result;
        }

        #endregion


        /// <summary>
        /// 新增实体
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("GET", "POST")]
        public PageModel DoNewEntity(object obj)
        {
            // T must have a public parameterless constructor. IsNewEntity is set before
            // OnNewEntity so the hook and PreApprove treat the entity as unsaved.
            T entity = Activator.CreateInstance<T>();
            entity.IsNewEntity = true;
            OnNewEntity(entity);
            //返回页面模型
            PageModel vm = new PageModel();
            vm.Entity = entity;
            // This also refreshes the controller's Power field as a side effect.
            Power = GetLoadPower();
            vm.PowerItem = Power;
            vm.Page = OnLoadPage(entity);
            return vm;
        }

        /// <summary>
        /// /新建前事件
        /// </summary>
        /// <param name="entity">被操作的实体</param>
        protected virtual void OnNewEntity(T entity)
        {
        }

        /// <summary>
        /// 是否使用多级审核方式
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected virtual bool CheckUseMultiApproveMode(string id)
        {
            // Defaults to single-level approval. CheckMultiApproveMode exposes this value over
            // HTTP.
            return false;
        }

        protected virtual MultiApproveAuth SheetIfCanApproveInFlow(string id)
        {
            return new MultiApproveAuth();
        }

        /// <summary>
        /// Skips null and new entities. Otherwise it reloads the record by its primary key and
        /// throws if the stored ApproveFlag is true. It does nothing when the type has no
        /// ApproveFlag property or no PKAttribute property.
        /// </summary>
        protected void PreApprove(T entity)
        {
            try
            {
                if (entity == null) return;
                if (!entity.IsNewEntity)
                {
                    SvcClient client = WebGlobal.CreateSvcClient(EntityType);
                    var appProp = EntityType.GetProperty("ApproveFlag");
                    if (appProp != null)
                    {
                        PropertyInfo pkProp = null;
                        foreach (PropertyInfo p in EntityType.GetProperties())
                        {
                            // The loop does not stop on a match, so if several properties carry
                            // PKAttribute the last one is used.
                            if (p.GetCustomAttributes(typeof(PKAttribute), false).Length > 0)
                            {
                                pkProp = p;
                            }
                        }

                        if (pkProp != null)
                        {
                            string pkValue = BaseUtil.VarToStr(pkProp.GetValue(entity, null));
                            Entity fromDb = (Entity)client.Load(pkValue);
                            if (fromDb != null && BaseUtil.VarToBool(appProp.GetValue(fromDb, null)))
                            {
                                throw new Exception("本记录已被审核。");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        protected void PreApprove(string Id)
        {
            try
            { 
                SvcClient client = WebGlobal.CreateSvcClient(EntityType);
                var appProp = EntityType.GetProperty("ApproveFlag");
                // An empty or null id, or a type without ApproveFlag, skips the check. The client
                // is still created.
                if (appProp != null && !string.IsNullOrEmpty(Id))
                {
                    Entity fromDb = (Entity)client.Load(Id);
                    if (fromDb != null && BaseUtil.VarToBool(appProp.GetValue(fromDb, null)))
                    {
                        throw new Exception("本记录已被审核。");
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 记录导出日志
        /// </summary>
        /// <param name="obj"></param>
        public void AddExportLog(dynamic obj)
        {
            try
            {
                // Reads Id and PageName as JSON tokens through dynamic access. Any failure, such
                // as a missing Id, is swallowed so export logging never breaks the caller.
                string id = obj.Id.Value;
                string sheetName = obj.PageName != null ? obj.PageName.Value : "";
                string content = string.Format("导出{0}{1}", sheetName, id);
                Share.LogAction(sheetName, content, "", "");
            }
            catch (Exception)
            {
            }
        }

        [HttpPost]
        public PagedList<T> GetSomePrintData(dynamic obj)
        {
            string sheetName = obj.PageName != null ? obj.PageName.Value : "";
            string content = string.Format("导出{0}", sheetName);
            Share.LogAction(sheetName, content, "", "");
            // A page size of Int32.MaxValue makes GetListData return every matching row in one
            // page. The export is logged before the data is fetched.
            obj.PageSize.Value = Int32.MaxValue;
            return GetListData(obj);
        }

        [HttpGet]
        public bool CheckMultiApproveMode(string sheetId)
        {
            return CheckUseMultiApproveMode(sheetId);
        }

        /// <summary>
        /// 复制实体
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("POST")]
        public ObjResult DoCopyEntity(T entity)
        {
            // CopyOldId is read before OnCopyBefore because the hook may replace the entity
            // through ref.
            string oldnum = entity.CopyOldId;
            entity.IsNewEntity = true;
            //保存前事件
            OnCopyBefore(ref entity);
            ObjResult result = new ObjResult();
            // Status starts at 0, but it is only returned after a successful insert. A failed
            // insert throws instead.
            result.Status = 0;
            result.Msg = "";
            OnSaveEntity(entity);
            //调用保存方法
            string sheetName = string.Empty;
            var attrs = EntityType.GetCustomAttributes(typeof(DescAttribute), false);
            // No null check is made here. GetCustomAttributes returns an empty array when there
            // are no attributes.
            if (attrs.Length > 0)
            {
                sheetName = (attrs[0] as DescAttribute).Script.Replace("主表", "");
            }
            // Copies of BranchManageScope records are not logged.
            if (typeof(T) != typeof(PelmeRa.Model.BranchManageScope))
            {
                string content = string.Format("复制{0}，原单号：{1}", sheetName, oldnum);
                PelmeRa.Web.Share.Log(sheetName, content);
            }
            // The log entry is written before the insert, so it is recorded even if the insert
            // fails.
            WebGlobal.CreateSvcClient(EntityType).Insert(entity);
            result.Status = 1;
            // The returned entity includes any changes made by OnCopyBefore and OnSaveEntity.
            // OnSaveAfter runs only after Data is set.
            result.Data = entity;
            //保存后事件
            OnSaveAfter(entity);
            return result;
        }

        /// <summary>
        /// 复制实体前调用
        /// </summary>
        /// <param name="entity"></param>
        protected virtual void OnCopyBefore(ref T entity)
        {
        }
    }
}
