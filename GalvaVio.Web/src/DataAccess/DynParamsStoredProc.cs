/*
 * Stored procedure wrappers whose parameters live in a dictionary instead of in reflected fields.
 * DynParamsStoredProc overrides StoredProc's name and value lookups. It takes the procedure name
 * straight from its constructor and keeps parameter values keyed by name without a leading '@'.
 * DynReportStoredProc exposes those protected internal accessors publicly, so callers can set any
 * number of parameters at run time.
 */
using System;
using System.Collections.Generic;
using GalvaVio.Web.Utils;

namespace GalvaVio.Web.DataAccess
{
    /// <summary>
    /// 通用存储过程
    /// </summary>
    public class DynReportStoredProc : DynParamsStoredProc
    {
        public DynReportStoredProc(string procName)
            : base(procName)
        {
        }

        /// <summary>
        /// Public passthroughs to the dictionary-based GetValue and SetValue below.
        /// </summary>
        public object GetParamValue(string paramname)
        {
            return base.GetValue(paramname);
        }

        public void SetParamValue(string paramname,object paramvalue)
        {
            base.SetValue(paramname,paramvalue);
        }
    }

    /// <summary>
    /// 描述类：像Bll层方法通过变更参数属性值的方式 来 调用存储过程功能
    /// 存储过程名称,通过构造函数传入
    /// 存储过程参数个数不固定，采用字典方式保存
    /// </summary>
    public class DynParamsStoredProc : StoredProc
    {
         /// <summary>
         /// Stores the given name verbatim, bypassing the ProcAttribute and type-name lookup in
         /// StoredProc.GetProcName.
         /// </summary>
         public DynParamsStoredProc(string procName)
        {
            this.ProcName = procName;
            this.DictParams = new Dictionary<string, object>(); 
        }

         public Dictionary<string, object> DictParams { get; protected set; }

         protected string ProcName { get; set; }

         protected internal override void SetValue(string paramname, object paramvalue)
         {
             if (paramname.Substring(0, 1) == "@")
             {
                 paramname = paramname.Substring(1);
             }
             
             if (!this.DictParams.ContainsKey(paramname))
             {
                 this.DictParams.Add(paramname, paramvalue);
             }
             else
             {
                 this.DictParams[paramname] = paramvalue;
             }
         }

         protected internal override string GetProcName()
         {
             return this.ProcName;
         }

         /// <summary>
         /// Scans the entries with Common.SameText instead of an indexed lookup and takes the first
         /// match. A missing name and a stored null both come back as DBNull.Value.
         /// </summary>
         protected internal override object GetValue(string paramname)
         {
             if (paramname.Substring(0, 1) == "@")
             {
                 paramname = paramname.Substring(1);
             }

             object result = null;

             foreach (var item in this.DictParams)
             {
                 if (Common.SameText(item.Key, paramname))
                 {
                     result = item.Value;
                     break;
                 }
             }

             if (result == null)
             {
                 result = DBNull.Value;
             }

             return result;
         }
    }
}
