using Castle.DynamicProxy;

namespace LanteTec.Bll.Castle
{
    // Castle业务对象拦截器
    class BizGlobalInterceptor : IInterceptor
    {
        internal BizObject _Proxy;

        internal BizGlobalInterceptor()
        {

        }

        #region IInterceptor 成员

        void IInterceptor.Intercept(IInvocation invocation)
        {
            // Every intercepted call, whatever its method, is passed with its arguments to
            // CustomDispatch.
            invocation.ReturnValue = _Proxy.CustomDispatch(invocation.Method, invocation.Arguments);
        }

        #endregion
    }
}
