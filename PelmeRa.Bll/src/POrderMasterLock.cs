/*
 * Tags POrderMasterLock with procedure name so_pr_order_master_lock, holding snake_case sheet_no
 * and oper_no strings.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("so_pr_order_master_lock")]
    public class POrderMasterLock : StoredProc
    {
        public string sheet_no;
        public string oper_no;
        public POrderMasterLock()
            : base()
        { 
            
        }
    }
}
