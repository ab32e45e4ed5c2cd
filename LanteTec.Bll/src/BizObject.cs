using System;
using System.Reflection;
using LanteTec.Dal;

namespace LanteTec.Bll
{
    /// <summary>
    /// 业务对象是应用程序业务逻辑的主要构造块。公共方法满足业务需要的逻辑。
    /// 关于自定义业务对象的详细信息
    /// http://www.microsoft.com/china/msdn/library/enterprisedevelopment/Businessobjectsdnp4e.mspx?mfr=true
    /// </summary>
    public class BizObject :  IDaoFactory
    {
        BizContext _Context;
        internal BizGlobal _Global;

        /// <summary>
        /// DoAfterDispatch is skipped when the business method throws.
        /// </summary>
        internal void Execute(BizContext context)
        {
            _Context = context;
            DoBeforeDispatch();
            InternalDispatch();
            DoAfterDispatch();
        }

        internal virtual void InternalDispatch()
        {
            // The method chosen at dispatch is used as it is, so overloads stay apart.
            MethodInfo m = Context.BizMethod;
            //先要加载 Attribute 有则读取
            TransactionAttribute ta = Attribute.GetCustomAttribute(m, typeof(TransactionAttribute)) as TransactionAttribute;
            // An explicit attribute wins and sets the mode. Otherwise, names starting with Update,
            // Save, Delete or Insert get a transaction with the mode already in the context.
            if (ta != null)
            {
                Context._UseTrans = true;
                Context._TransMode = ta._Mode;
            }
            else if (m.Name.StartsWith("Update") || m.Name.StartsWith("Save") || m.Name.StartsWith("Delete") || m.Name.StartsWith("Insert"))
            {
                Context._UseTrans = true;
            }

            if (Context._UseTrans)
            {
                Context._Global.InternalDoBeginTrans(Context);
            }
            // Commit sits inside the try, so a failed commit also triggers rollback. Invoke wraps
            // errors in TargetInvocationException, and DispatchBiz unwraps them.
            try
            {
                Context._ReturnValue = m.Invoke(this, Context._Arguments);
                if (Context._UseTrans)
                {
                    Context._Global.InternalDoCommitTrans(Context);
                }
            }
            catch
            {
                if (Context._UseTrans)
                {
                    Context._Global.InternalDoRollbackTrans(Context);
                }
                throw;
            }
        }

        /// <summary>
        /// Dispatch的前一个操作
        /// </summary>
        protected virtual void DoBeforeDispatch()
        {
        }


        /// <summary>
        /// Dispatch的后一个操作
        /// </summary>
        protected virtual void DoAfterDispatch()
        {
        }

        protected BizContext Context
        {
            get
            {
                return _Context;
            }
        }

        /// <summary>
        /// 自定义方法的分发， 主要是完成客户化功能。
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        protected internal object CustomDispatch(string methodName, params object[] args)
        {
            // BaseType is used because this instance is a proxy derived from the business type.
            return CustomDispatch(this.GetType().BaseType.GetMethod(methodName), args);
        }

        /// <summary>
        /// Dispatches the given method, so an overload is called as it was chosen. The call runs a
        /// full dispatch with its own context and connection.
        /// </summary>
        internal object CustomDispatch(MethodInfo m, object[] args)
        {
            object returnValue;
            _Global.DispatchBiz(this.GetType().BaseType, m, args, out returnValue);
            return returnValue;
        }

        /// <summary>
        /// 获取某种类型的DAO层。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T Get<T>()
        {
            // The DAO comes from the current call's provider, so it is usable only while a
            // dispatch is running.
            return (T)Context.DaoProvider.GetDao(typeof(T));
        }
        public BizGlobal Global
        {
            get
            {
                return _Global;
            }
        }
        #region IDaoFactory 成员

        T IDaoFactory.Get<T>()
        {
            return this.Get<T>();
        }

        #endregion
    }
}
