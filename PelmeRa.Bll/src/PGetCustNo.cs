/*
 * Tags PGetCustNo with procedure name sys_pr_get_custno; its only field is the CustNo string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("sys_pr_get_custno")]
    public class PGetCustNo : StoredProc
    {
        public string CustNo;
        public PGetCustNo()
            : base()
        { 
            
        }
    }
}
