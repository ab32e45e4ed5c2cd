/*
 * Wraps a stored procedure named at construction, makes the base class's by-name parameter access
 * public, and carries CurrentPage, PageSize and TotalSize as plain public fields.
 */
using System.Data;
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    public class CustomRptStoredProc : DynParamsStoredProc
    {
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;

        public CustomRptStoredProc(string procName)
            : base(procName)
        {
        }

        public object GetParamValue(string paramname)
        {
            return base.GetValue(paramname);
        }

        public void SetParamValue(string paramname, object paramvalue)
        {
            base.SetValue(paramname, paramvalue);
        }
    }
}
