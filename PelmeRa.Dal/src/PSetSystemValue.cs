/*
 * Declares the stored procedure pr_set_systemvalue as a StoredProc with two string fields.
 */
using LanteTec.Dal;

namespace PelmeRa.Dal
{
    [ProcAttribute("pr_set_systemvalue")]
    public class PSetSystemValue: StoredProc
    {
        public string sys_var_id;
        public string sys_var_value;
    }
}
