/*
 * Tags PGetRegion with procedure name bi_pr_get_region and three snake-case or short string
 * fields: region_type, fd and fv.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("bi_pr_get_region")]
    public class PGetRegion : StoredProc
    {
        public string region_type;
        public string fd;
        public string fv;
        public PGetRegion()
            : base()
        { 
            
        }
    }
}
