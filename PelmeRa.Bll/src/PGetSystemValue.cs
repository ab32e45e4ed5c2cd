/*
 * Tags PGetSystemValue with procedure name pr_get_systemvalue; sys_var_id and sys_var_value are
 * the same two fields PSetSystemValue declares.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("pr_get_systemvalue")]
    public class PGetSystemValue : StoredProc
    {
        public string sys_var_id;
        public string sys_var_value;

        public PGetSystemValue()
            : base()
        { 
            
        }
    }
}
