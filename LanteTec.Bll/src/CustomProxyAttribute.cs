/*
 * Marks a class that CustomProxyFactory registers as the proxy for its base type.
 */
using System;
using LanteTec.Model;
using LanteTec.Dal;

namespace LanteTec.Bll
{
    [AttributeUsageAttribute(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class CustomProxyAttribute : Attribute
    {
    }
}
