/*
 * Attribute that names a stored procedure, placed at most once on a class, not passed on to
 * subclasses, and read back through ProcName.
 */
using System;

namespace LanteTec.Dal
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class ProcAttribute : Attribute
    {
        private string _ProcName;
        /// <summary>
        /// 获取存储过程名字
        /// </summary>
        public string ProcName
        {
            get
            {
                return _ProcName;
            }
        }
        public ProcAttribute(string procname)
        {
            _ProcName = procname;
        }
    }
}
