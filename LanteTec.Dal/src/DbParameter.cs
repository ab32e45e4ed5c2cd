/*
 * Typed parameter wrappers. DbParameter holds one boxed value that starts as DBNull.Value, and
 * each subclass only fixes the CLR type its constructor accepts: int, double, DateTime, bool,
 * string or byte array. A parameterless constructor leaves the value as DBNull, which is how a SQL
 * NULL of that type is expressed. GetValue returns the stored value unchanged.
 */
using System;

namespace LanteTec.Dal
{
    public class DbParameter
    {
        /// <summary>
        /// 获取参数的值(目前用来支持跟踪SQL，不要随意使用)
        /// </summary>
        /// <returns></returns>
        public object GetValue()
        {
            return _Value;
        }
        internal object _Value=DBNull.Value;
    }


    /// <summary>
    /// 整数类型
    /// </summary>
    public class PInteger : DbParameter
    {
        public PInteger() { }
        public PInteger(int value)
        {
            _Value = value;
        }
    }
    /// <summary>
    /// 浮点类型
    /// </summary>
    public class PDouble : DbParameter
    {
        public PDouble() { }
        public PDouble(double value)
        {
            _Value = value;
        }
    }
    /// <summary>
    /// 日期时间类型
    /// </summary>
    public class PDateTime : DbParameter
    {
        public PDateTime() { }
        public PDateTime(DateTime value)
        {
            _Value = value;
        }
    }
    /// <summary>
    /// 布尔类型
    /// </summary>
    public class PBoolean : DbParameter
    {
        public PBoolean() { }
        public PBoolean(bool value)
        {
            _Value = value;
        }
    }
    /// <summary>
    /// 文本类型
    /// </summary>
    public class PString : DbParameter
    {
        public PString() { }
        /// <summary>
        /// Passing null stores null, not DBNull.Value.
        /// </summary>
        public PString(string value)
        {
            _Value = value;
        }
    }
    /// <summary>
    /// 二进制大对象类型
    /// </summary>
    public class PBlob : DbParameter
    {
        public PBlob() { }
        /// <summary>
        /// The array reference is stored as given.
        /// </summary>
        public PBlob(byte[] value)
        {
            _Value = value;
        }
    }
}
