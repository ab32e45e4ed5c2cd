/*
 * Base classes for business objects that reach the database through an EntitySession. DataBiz
 * builds the session in DoBeforeDispatch, bound to a SQL Server adapter, and exposes it through
 * Session, so subclasses can use it only after that hook has run. DataBiz<T> and EntityBiz<T, R>
 * add a static Proxy fetched from BizGlobal<PelmeRaBizGlobal>, which subclasses use to call each
 * other. EntityBiz<T, R> maps the load, find, insert, update, delete and query calls for entity
 * type R onto the session. It also implements IEntityBiz with object-typed members that convert
 * their arguments and forward to the typed virtual methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Bll {

    /// <summary>
    /// 数据访问基类
    /// </summary>
    public abstract class DataBiz : BizObject
    {
        /// <summary>
        /// Set only in DoBeforeDispatch; until that hook runs it is null, and each call of the hook
        /// replaces it with a new session on the current context's DataContext.
        /// </summary>
        EntitySession _Session;
        /// <summary>
        /// 否前检查
        /// </summary>
        protected override void DoBeforeDispatch()
        {
            _Session = new EntitySession(this.Context.DataContext);
            // The adapter is bound right after the session is built and before subclass code can
            // reach Session, so SQL from this session comes through the SQL Server adapter.
            _Session.BindSqlAdapter(new MSSQLSERVERSqlAdapter());
        }

        /// <summary>
        /// 实体会话
        /// </summary>
        protected EntitySession Session
        {
            get { return _Session; }
        }
    }

    /// <summary>
    /// 强类型数据访问基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class DataBiz<T> : DataBiz where T : BizObject
    {
        /// <summary>
        /// 类型业务访问对象
        /// </summary>
        public static T Proxy
        {
            // Resolved from the global BizGlobal<PelmeRaBizGlobal> instance on every access rather
            // than kept in a field; RetailBiz, for example, uses DataBiz<MiscBiz>.Proxy to run SQL
            // text.
            get { return BizGlobal<PelmeRaBizGlobal>.Instance.GetProxy<T>(); }
        }
    }

    /// <summary>
    /// 强类型实体数据访问基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="R"></typeparam>
    public abstract class EntityBiz<T, R> : DataBiz, IEntityBiz where T : BizObject where R : Entity
    {
        /// <summary>
        /// 类型业务访问对象
        /// </summary>
        public static T Proxy
        {
            // Same lookup as DataBiz<T>.Proxy; subclasses such as ItemBrandIntegralBiz call
            // Proxy.Insert so each row goes through the proxy rather than a direct method call.
            get { return BizGlobal<PelmeRaBizGlobal>.Instance.GetProxy<T>(); }
        }

        /// <summary>
        /// 根据主键获取实体数据对象
        /// </summary>
        /// <param name="key">主键值，可以为复合主键，由';'分隔</param>
        /// <returns>实体数据对象</returns>
        public virtual R Load(string key)
        {
            // The key string is handed to the session unchanged; for a composite key the parts are
            // joined with ';', for example "S001;I002".
            return Session.Load<R>(key);
        }

        /// <summary>
        /// 根据主键获取实体数据对象，找不到返回null
        /// </summary>
        /// <param name="key">主键值，可以为复合主键，由';'分隔</param>
        /// <returns>实体数据对象</returns>
        public virtual R Find(string key)
        {
            // Per its summary, returns null when no row matches the key, so callers should test
            // the result.
            return Session.Find<R>(key);
        }

        /// <summary>
        /// 创建新记录
        /// </summary>
        /// <param name="obj">实体对象</param>
        public virtual void Insert(R obj)
        {
            Session.Insert(obj);
        }


        /// <summary>
        /// 修改实体数据对象
        /// </summary>
        /// <param name="obj">实体数据对象</param>
        public virtual void Update(R obj)
        {
            Session.Update(obj);
        }

        /// <summary>
        /// 修改实体数据对象Displayindex
        /// </summary>
        public virtual void UpdateSeq(int insertSeq, int TemplateId)
        {

        }


        /// <summary>
        /// 按主键删除实体数据对象
        /// </summary>
        /// <param name="key">实体数据对象主键值，可以为复合主键，由';'分隔</param>
        public virtual void Delete(string key)
        {
            // Calls Session.Delete, while Destroy below calls Session.Destroy with the same
            // ';'-joined key; per the summaries, Destroy is the removal distinct from deletion by
            // sheet status.
            Session.Delete<R>(key);
        }

        /// <summary>
        /// 按主键删除实体数据对象，区分于单据状态删除
        /// </summary>
        /// <param name="key">实体数据对象主键值，可以为复合主键，由';'分隔</param>
        public virtual void Destroy(string key)
        {
            Session.Destroy<R>(key);
        }

        /// <summary>
        /// 检索数据列表
        /// </summary>
        /// <param name="dynParams">动态列表检索参数对象</param>
        /// <returns>实体数据对象列表</returns>
        public virtual List<R> ListByParams(EntityParams dynParams)
        {
            return Session.ListByParams<R>(dynParams);
        }

        /// <summary>
        /// The explicit IEntityBiz members forward to the virtual typed methods, so an override in
        /// a subclass, such as RetailBiz.Insert, also runs when callers go through the interface.
        /// </summary>
        object IEntityBiz.Load(object key)
        {
            // Convert.ToString turns a null key into an empty string and a number into its text,
            // e.g. 42 becomes "42".
            return Load(Convert.ToString(key));
        }

        void IEntityBiz.Insert(object entity)
        {
            // A direct cast: an entity of another type throws InvalidCastException instead of
            // being skipped.
            Insert((R)entity);
        }

        void IEntityBiz.Update(object entity)
        {
            Update((R)entity);
        }

        void IEntityBiz.Delete(object key)
        {
            Delete(Convert.ToString(key));
        }

        /// <summary>
        /// 按参数查询实体对象
        /// </summary>
        /// <param name="dynParams">搜索参数</param>
        /// <returns>实体对象</returns>
        public virtual R SearchByParams(EntityParams dynParams)
        {
            return Session.SearchByParams<R>(dynParams);
        }

        IList IEntityBiz.ListByParams(object dynParams)
        {
            // The as-cast yields null when dynParams is not an EntityParams, and that null is
            // passed on to the session.
            return ListByParams(dynParams as EntityParams);
        }

        DataTable IEntityBiz.GetStatisticsParams(object dynParams, List<StatisticsFieldModel> StatisticsField)
        {
            return GetStatisticsParams(dynParams as EntityParams, StatisticsField);
        }


        /// <summary>
        /// 根据动态列表检索参数获取实体对象列表
        /// </summary>
        /// <returns>实体对象列表</returns>
        public virtual DataTable GetStatisticsParams(EntityParams dynParams, List<StatisticsFieldModel> StatisticsField)
        {
            return Session.GetStatisticsParams<R>(dynParams, StatisticsField);
        }

        object IEntityBiz.SearchByParams(object dynParams)
        {
            return SearchByParams(dynParams as EntityParams);
        }


        /// <summary>
        /// 得到过滤条件列的值
        /// </summary>
        /// <param name="dynParams"></param>
        /// <param name="FilterParam">条件集合</param>
        /// <returns></returns>
        public virtual List<ReportCondiItem2> GetSqlColumnFilter(EntityParams dynParams, List<ReportCondiItem2> FilterParam)
        {
            return Session.GetSqlColumnFilter<R>(dynParams, FilterParam);
        }
    }
}
