/*
 * Contract for creating a proxy object from a given business type.
 */
using System;

namespace LanteTec.Bll
{
    // 代理类，便于生成支持操作拦截的支持业务类
    public interface IProxyFactory
    {
        object CreateProxy(Type bizType);
    }


}
