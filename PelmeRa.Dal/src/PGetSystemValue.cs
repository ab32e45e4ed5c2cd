/*
 * Declares the stored procedure Sys_Pr_Get_SysSetting as a StoredProc with the string fields Id,
 * DefaultValue and Value.
 */
using LanteTec.Dal;

namespace PelmeRa.Dal
{
    [ProcAttribute("Sys_Pr_Get_SysSetting")]
    public class PGetSystemValue : StoredProc
    {
        public string Id;
        public string DefaultValue;
        public string Value;
    }
}
