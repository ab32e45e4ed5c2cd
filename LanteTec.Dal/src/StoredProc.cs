/*
 * Lets a stored-procedure object carry its parameters: StoredProc reads and writes them as public
 * instance fields of the subclass found by reflection, and names the procedure from a
 * ProcAttribute or the class name. The field cache is filled only on the first read of Self, so
 * Self must be read before GetValue or SetValue on a field-based instance. DynParamsStoredProc
 * swaps the fields for a dictionary and a name passed to its constructor, and DynReportStoredProc
 * opens its get and set to public callers. Missing or null values come back as DBNull.Value, and
 * DBNull.Value arriving in the base SetValue is stored as null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LanteTec.Dal {
    /// <summary>
    /// Business Logic 可以传递的Stored Procedure的基类
    /// </summary>
    public class StoredProc {

        #region Property TimeOut
        private int _timeOut = 30;
        /// <summary>
        /// Command Timeout
        /// </summary>
        public int TimeOut {
            get { return _timeOut; }
            set { _timeOut = value; }
        }
        #endregion

        #region internals
        /// <summary>
        /// Lazily cached runtime type and its public instance fields; both are filled together by
        /// the Self getter and never reset.
        /// </summary>
        private Type _Self;
        private FieldInfo[] _Fields;
        internal Type Self {
            get {
                if (_Self == null) {
                    _Self = GetType();
                    _Fields = _Self.GetFields(BindingFlags.Instance | BindingFlags.Public);
                }
                return _Self;
            }
        }

        /// <summary>
        /// 根据参数名取值
        /// </summary>
        /// <param name="paramname"></param>
        /// <returns></returns>
        protected internal virtual object GetValue(string paramname) {
            // A leading "@" is dropped so "@Id" and "Id" reach the same field; an empty name makes
            // Substring(0, 1) throw.
            if (paramname.Substring(0, 1) == "@") {
                paramname = paramname.Substring(1);
            }
            object value = null;
            // The loop has no break, so if several fields match the name the last one's value is
            // kept.
            foreach (FieldInfo field in _Fields) {
                if (Common.SameText(field.Name, paramname)) {
                    value = field.GetValue(this);
                }
            }
            // An absent field and a null field value both come back as DBNull.Value.
            if (value == null) {
                value = DBNull.Value;
            }
            return value;
        }

        /// <summary>
        /// 根据参数名赋值
        /// </summary>
        /// <param name="paramname"></param>
        /// <param name="paramvalue"></param>
        protected internal virtual void SetValue(string paramname, object paramvalue) {
            if (paramname.Substring(0, 1) == "@") {
                paramname = paramname.Substring(1);
            }
            object value = null;
            // DBNull.Value becomes null so it can be assigned to reference or nullable fields.
            if (DBNull.Value == paramvalue) {
                paramvalue = null;
            }
            foreach (FieldInfo field in _Fields) {
                if (Common.SameText(field.Name, paramname)) {
                    // value only flags that at least one field matched; every matching field is
                    // assigned.
                    value = field;
                    field.SetValue(this, paramvalue);
                }
            }
            if (value == null) {
                throw new Exception("StoredProc " + GetProcName() + " Not Find Parameter " + paramname + " !");
            }
        }

        /// <summary>
        /// 获取存储过程的名称。
        /// 有ProcAttribute时取其名称，否则取类名去掉首字符后的部分
        /// </summary>
        /// <returns></returns>
        protected internal virtual string GetProcName() {
            ProcAttribute attr = Attribute.GetCustomAttribute(Self, typeof(ProcAttribute)) as ProcAttribute;
            if (attr != null) {
                return attr.ProcName;
            }
            // Without the attribute the first character of the class name is cut: a class named
            // PGetOrders yields GetOrders.
            return Self.Name.Substring(1);
        }
        #endregion

        #region Property ReturnValue
        /// <summary>
        /// Internal so code in this assembly can store the procedure's return value, while
        /// ReturnValue stays read-only to others.
        /// </summary>
        internal int _ReturnValue;
        /// <summary>
        /// 存储过程的返回值
        /// </summary>
        public int ReturnValue {
            get { return _ReturnValue; }
        }
        #endregion


    }


    /// <summary>
    /// 报表专用的存储过程类
    /// </summary>
    public class DynReportStoredProc : DynParamsStoredProc {
        /// <summary>
        /// 报表存储过程类
        /// </summary>
        /// <param name="procName">存储过程名称</param>
        public DynReportStoredProc(string procName)
            : base(procName) {
        }



        /// <summary>
        /// 获取参数值
        /// </summary>
        /// <param name="paramname"></param>
        /// <returns></returns>
        public object GetParamValue(string paramname) {
            // base resolves to DynParamsStoredProc's override, so this reads DictParams, not
            // fields.
            return base.GetValue(paramname);
        }



        /// <summary>
        /// 设置参数的值
        /// </summary>
        /// <param name="paramname"></param>
        /// <param name="paramvalue"></param>
        public void SetParamValue(string paramname, object paramvalue) {
            base.SetValue(paramname, paramvalue);
        }
    }




    /// <summary>
    /// 包含动态参数集合的存储过程类
    /// </summary>
    public class DynParamsStoredProc:StoredProc {
        #region ctor
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="procName">存储过程名称</param>
        public DynParamsStoredProc(string procName) {
            this.ProcName = procName;
            this.DictParams = new Dictionary<string, object>();
        }
        #endregion

        #region Property DictParams
        /// <summary>
        /// 动态参数集合
        /// </summary>
        public Dictionary<string, object> DictParams { get; protected set; }
        #endregion

        #region Property ProcName
        /// <summary>
        /// 存储过程名称
        /// </summary>
        protected string ProcName { get; set; }
        #endregion

        #region internals
        /// <summary>
        /// 设置参数集合的参数
        /// </summary>
        /// <param name="paramname">参数名称</param>
        /// <param name="paramvalue">参数值</param>
        protected internal override void SetValue(string paramname, object paramvalue) {
            // Keys are stored exactly as given, without stripping "@", so "@Id" and "Id" become
            // two entries; unknown names are added rather than rejected, and no field cache is
            // used.
            if (!DictParams.ContainsKey(paramname))
            {
                DictParams.Add(paramname, paramvalue);
            }
            else {
                DictParams[paramname] = paramvalue;
            }
        }

        /// <summary>
        /// 获取存储过程名称
        /// </summary>
        /// <returns></returns>
        protected internal override string GetProcName() {
            return this.ProcName;
        }

        /// <summary>
        /// 获取参数值
        /// </summary>
        /// <param name="paramname">参数名称</param>
        /// <returns></returns>
        protected internal override object GetValue(string paramname) {
            // Both the requested name and each stored key lose a leading "@" before comparison,
            // so a key saved as "@Id" matches a lookup for "@Id" or "Id".
            if (paramname.Substring(0, 1) == "@") {
                paramname = paramname.Substring(1);
            }
            object retObj = null;
            foreach (KeyValuePair<string, object> kvp in this.DictParams) {
                // With both "@Id" and "Id" present, the one met first in dictionary enumeration
                // wins.
                string key = kvp.Key.StartsWith("@", StringComparison.Ordinal) ? kvp.Key.Substring(1) : kvp.Key;
                if (Common.SameText(key, paramname)) {
                    retObj = kvp.Value;
                    break;
                }
            } 
            // Unknown names and stored nulls both return DBNull.Value.
            return retObj ?? DBNull.Value;
        }
        #endregion
    }
}
