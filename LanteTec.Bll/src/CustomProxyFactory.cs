/*
 * Supplies business proxies from hand-written classes instead of generated ones. The constructor
 * scans this factory's own assembly for classes marked CustomProxyAttribute and maps each one's
 * base type to it, so a later duplicate replaces an earlier one. CreateProxy looks up the
 * requested business type, instantiates the mapped class with its parameterless constructor, and
 * throws for unmapped types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LanteTec.Bll
{
    public class CustomProxyFactory : IProxyFactory
    {

        Dictionary<Type, Type> _MapDict = new Dictionary<Type,Type>();
        public CustomProxyFactory()
        {
            foreach (Type item in this.GetType().Assembly.GetTypes())
            {
                if (Attribute.GetCustomAttribute(item, typeof(CustomProxyAttribute)) != null)
                {
                    _MapDict[item.BaseType] = item;
                }
            }
        }

        #region IProxyFactory 成员
        object IProxyFactory.CreateProxy(Type bizType)
        {
            Type customType = null; 
            if (!_MapDict.TryGetValue(bizType, out customType))
            {
                throw new Exception(bizType.Name + "not found Proxy!");
            }
            return Activator.CreateInstance(customType) as BizObject;
        }

        #endregion
    }
}
