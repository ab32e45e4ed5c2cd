/*
 * Mirrors PGetSystemValue's sys_var_id and sys_var_value fields but names procedure
 * pr_set_systemvalue.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("pr_set_systemvalue")]
    public class PSetSystemValue : StoredProc
    {
        public string sys_var_id;
        public string sys_var_value;

        public PSetSystemValue()
            : base()
        { 
            
        }
    }
}
