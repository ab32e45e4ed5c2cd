/*
 * Acts as the central hub for business objects. On construction it scans the assembly of its
 * runtime type for concrete BizObject subclasses, and callers get cached proxies of them through
 * GetProxy or FindBizObject. DispatchBiz builds a BizContext and opens a fresh DaoProvider in
 * InternalDoBeforeDispatch. It then runs the method on a new instance through BizObject.Execute
 * and closes the provider in InternalDoAfterDispatch, whether or not the call succeeded. A
 * subclass must call RegisterDaoProviderType before the first dispatch, and it may replace the
 * proxy factory, the hooks and logging.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LanteTec.Bll.Castle;
using System.Data.SqlClient;
using System.Data.OleDb;
using LanteTec.Dal;
using ZalvoRa.Core;
using LanteTec.Model;


/// <summary>
///  要完成AOP，需要自定义一套扩展机制，利用可以利用的实现工具 Castle ，Spring.NET等， 必须是可以和
/// 下层对接的机制。
/// 
/// </summary>
namespace LanteTec.Bll
{
    /// <summary>
    /// 业务对象中心门。
    /// </summary>
    public class BizGlobal
    {
        /// <summary>
        /// Shared by every generic BizGlobal&lt;T&gt;, and overwritten by each BizGlobal
        /// constructed, so the most recently built instance wins.
        /// </summary>
        internal static BizGlobal _Instance;
        IProxyFactory _ProxyFactory;
        Type _DaoProviderType;
        IBizGlobalUIAdapter _UIAdapter;
        /// <summary>
        /// One cached proxy per business type, filled lazily by GetProxyObject.
        /// </summary>
        List<BizObject> _BizObjects = new List<BizObject>();
        List<Type> _BizTypes = new List<Type>();
        object _Models;
        public BizGlobal()
        {
            // this.GetType() is the derived class, so the scan covers the assembly that declares
            // the concrete global, not necessarily this one.
            BizGlobal._Instance = this;
            foreach (Type bType in this.GetType().Assembly.GetTypes())
            {
                if (bType.IsSubclassOf(typeof(BizObject)) && !bType.IsAbstract)
                {
                    _BizTypes.Add(bType);
                    foreach (MethodInfo method in bType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        // A derived proxy can only override virtual methods, so any public
                        // instance method declared on the type must be virtual, or construction
                        // fails with a BizException.
                        if (!method.IsVirtual)
                        {
                            throw new BizException("Public method " + method.Name + " of " + bType.Name + " must is Virtual;");
                        }
                    }
                }
            }

        }
        IProxyFactory ProxyFactory
        {
            get
            {
                // Defaults to CastleProxyFactory on first use unless BindCustomProxyFactory has
                // set a factory beforehand.
                if (_ProxyFactory == null)
                {
                    _ProxyFactory = new CastleProxyFactory();
                }
                return _ProxyFactory;
            }
        }

        private object GetProxyObject(Type bizType)
        {
            BizObject bObj = null;
            for (int i = 0; i < _BizObjects.Count; i++)
            {
                BizObject avalue = _BizObjects[i];
                // A cached proxy is matched by its base type because proxies derive directly from
                // the business type. On a miss, one proxy is created and cached per type.
                if (avalue != null && avalue.GetType() != null && avalue.GetType().BaseType == bizType)
                {
                    bObj = avalue;
                    break;
                }
            }
            if (bObj == null)
            {
                bObj = CreateBiz(bizType);
                _BizObjects.Add(bObj);
            }
            return bObj;
        }
        internal BizObject CreateBiz(Type bizType)
        {
            BizObject bObj = ProxyFactory.CreateProxy(bizType) as BizObject;
            // The proxy needs _Global so that its CustomDispatch can reach DispatchBiz.
            bObj._Global = this;
            return bObj;
        }

        internal void InternalDoBeforeDispatch(BizContext context)
        {

            // A new provider is created for every dispatch from the registered type.
            // RegisterDaoProviderType must have run first, or CreateInstance receives null.
            DaoProvider dp = Activator.CreateInstance(_DaoProviderType) as DaoProvider;
            string databaseName = string.Empty;
            // A DataSoureAttribute on the method selects the database. Without one, an empty name
            // is passed to Open.
            DataSoureAttribute ta = Attribute.GetCustomAttribute(context.BizMethod, typeof(DataSoureAttribute)) as DataSoureAttribute;
            if (ta != null)
            {
                databaseName = ta.DbName;
            }
            dp.Open(databaseName);
            context.DaoProvider = dp;
            // If the hook fails, the provider is closed here, because DispatchBiz calls this
            // outside its try and its finally block will not run.
            try
            {
                DoBeforeDispatch(context);
            }
            catch
            {
                dp.Close();
                throw;
            }
        }

        internal void InternalDoAfterDispatch(BizContext context)
        {
            // The provider is closed before the subclass hook runs, so DoAfterDispatch cannot use
            // the connection.
            context.DaoProvider.Close();
            DoAfterDispatch(context);
        }

        internal void InternalDoBeginTrans(BizContext context)
        {
            // _TransMode is 0 unless OpenTrans(int) or a TransactionAttribute with a mode has set
            // it.
            context.DaoProvider.BeginTrans(context._TransMode);
        }
        internal void InternalDoCommitTrans(BizContext context)
        {
            context.DaoProvider.CommitTrans(context._TransMode);
        }
        internal void InternalDoRollbackTrans(BizContext context)
        {
            context.DaoProvider.RollBackTrans(context._TransMode);
        }


        /// <summary>
        /// Reached from BizObject.CustomDispatch with the proxy's base type. Each call gets its own
        /// context and its own connection.
        /// </summary>
        internal void DispatchBiz(Type bizType, MethodInfo method, object[] arguments, out object returnValue)
        {
            BizContext context = new BizContext();
            context._Global = this;
            context._BizType = bizType;
            context._Method = method;
            context._Arguments = arguments;

            InternalDoBeforeDispatch(context);

            try
            {
                // A new plain instance of the business type runs the method, not the cached proxy,
                // so instance fields do not carry over between dispatches.
                BizObject bObj = Activator.CreateInstance(bizType) as BizObject;
                bObj.Execute(context);
                returnValue = context._ReturnValue;
            }
            catch (Exception e)
            {

                // MethodInfo.Invoke wraps the method's exception in a TargetInvocationException,
                // so the innermost exception is located before it is classified.
                Exception source = e;
                while (source.InnerException != null)
                {
                    source = source.InnerException;
                }
                bool isSafeFilter = this.GetIsSafeFilter();
                // When the UI adapter reports safe filtering, an OleDb error is logged with its
                // message and stack trace cut short and replaced by a generic BizException. A
                // failure while logging is swallowed so that it cannot hide that exception.
                if (source is OleDbException && isSafeFilter)
                {
                    string desc = source.Message + " StackTrace:" + source.StackTrace;
                    desc = desc.Substring(0, 99);
                    try
                    {
                        DoLog("数据库异常", desc);
                    }
                    catch { }
                    throw new BizException("数据库异常。");
                }
                else
                {
                    // All other errors, and OleDb errors when safe filtering is off, surface as
                    // the innermost exception rather than the wrapper.
                    throw source;
                }
            }
            finally
            {
                // Runs after success and after either rethrow, so the provider is always closed
                // once it has been opened.
                InternalDoAfterDispatch(context);
            }
        }


        protected void RegisterDaoProviderType(Type daoProviderType)
        {
            _DaoProviderType = daoProviderType;
        }
        protected void RegisterEntityGlobal(object value)
        {
            this._Models = value;
        }
        /// <summary>
        /// Takes effect only if it is called before ProxyFactory is first read; after that the
        /// factory already in use stays.
        /// </summary>
        protected void BindCustomProxyFactory(IProxyFactory value)
        {
            _ProxyFactory = value;
        }


        /// <summary>
        /// Dispatch的前一个操作
        /// </summary>
        protected virtual void DoBeforeDispatch(BizContext context)
        {
        }

        /// <summary>
        /// Dispatch的后一个操作，不管成功与否都会执行
        /// </summary>
        protected virtual void DoAfterDispatch(BizContext context)
        {
        }


        protected virtual void DoLog(string cap, string desc)
        {
            // Logging is silently skipped when no UI adapter is set.
            if (this._UIAdapter != null)
            {
                this._UIAdapter.Log(cap, desc);
            }
        }

        /// <summary>
        /// 获取是否是安全筛选
        /// </summary>
        /// <returns></returns>
        protected bool GetIsSafeFilter()
        {
            // Without an adapter, the result is false, so database errors pass through unmasked.
            if (this._UIAdapter != null)
            {
                return this._UIAdapter.GetIsSafeFilter();
            }
            return false;
        }  
        /// <summary>
        /// 查找指定名字的Biz对象
        /// </summary>
        /// <param name="bizName">对象名字</param>
        /// <returns></returns>
        public BizObject FindBizObject(string bizName)
        {
            Type bizType = this.FindBizType(bizName);
            return this.GetProxyObject(bizType) as BizObject;
        }
        /// <summary>
        /// 查找指定名字的Biz类型
        /// </summary>
        /// <param name="bizName">类型名字</param>
        /// <returns></returns>
        public Type FindBizType(string bizName )
        {
            // Matches the simple type name, not the full name, and returns the first match in
            // assembly scan order. An unknown name throws a plain Exception.
            Type tType = null;;
            foreach (Type item in _BizTypes)
            {
                if (item.Name == bizName)
                {
                    tType = item;
                    break;
                }
            }
            if (tType == null)
            {
                throw new Exception("Not find BizType " + bizName);
            }
            return tType;
        }
        public List<Type> BizTypes
        {
            get
            {
                return _BizTypes;
            }
        }
        public object GetModels()
        {
            return _Models;
        }
        public T GetProxy<T>() where T : BizObject
        {
            // Returns the cached proxy for T, creating it on first request.
            return this.GetProxyObject(typeof(T)) as T;
        }
        public IBizGlobalUIAdapter UIAdapter
        {
            get {
                return _UIAdapter;
            }
            set {
                _UIAdapter = value;
            }
        }
    }


    public class BizGlobal<T> : BizGlobal where T : BizGlobal
    {
        public static T Instance
        {
            get
            {
                // A constructor call stores itself in _Instance, so T is only created here when no
                // BizGlobal exists yet. If the stored instance is another BizGlobal subclass, the
                // as T cast returns null.
                if (BizGlobal._Instance == null)
                {
                    BizGlobal._Instance = Activator.CreateInstance(typeof(T)) as T;
                }
                return BizGlobal<T>._Instance as T;
            }
        }



    }
}
