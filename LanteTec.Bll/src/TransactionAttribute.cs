using System;

namespace LanteTec.Bll
{
    /// <summary>
    /// 指定方法启用事务。
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class TransactionAttribute : Attribute
    {
        /// <summary>
        /// The mode goes to the provider's begin, commit and rollback. It is 0 with the
        /// parameterless constructor. The attribute is Inherited, so an override of a marked method
        /// also runs in a transaction.
        /// </summary>
        internal int _Mode;
        /// <summary>
        /// Default Constructor
        /// </summary>
        public TransactionAttribute() { }
        /// <summary>
        /// Constructor With Mode
        /// </summary>
        /// <param name="mode"></param>
        public TransactionAttribute(int mode)
        {
            _Mode = mode;
        }

    }
}
