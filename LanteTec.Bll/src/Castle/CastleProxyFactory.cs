/*
 * Builds Castle class proxies of business types. Each call pairs a new interceptor with the proxy,
 * then hands the interceptor its proxy so intercepted calls can reach CustomDispatch.
 */
using System;
using Castle.DynamicProxy;

namespace LanteTec.Bll.Castle
{
    // Castle代理类工厂
    public class CastleProxyFactory : IProxyFactory
    {
        #region IProxyFactory 成员

        object IProxyFactory.CreateProxy(Type bizType)
        {
            BizGlobalInterceptor int1 = new BizGlobalInterceptor();
            BizObject proxy1 = _ProxyGenerator.CreateClassProxy(bizType, int1) as BizObject;
            int1._Proxy = proxy1;
            return proxy1;
        }

        #endregion


        ProxyGenerator _ProxyGenerator = new ProxyGenerator();
    }


}
