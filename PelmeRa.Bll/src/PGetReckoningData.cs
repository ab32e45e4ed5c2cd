/*
 * Tags PGetReckoningData with procedure name Get_Reckoning_Data, holding a DateTime nowDate that
 * is DateTime.MinValue until set, and an organNo string.
 */
using System;
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Get_Reckoning_Data")]
    public class PGetReckoningData : StoredProc
    {
        public DateTime nowDate;
        public string organNo;
        public PGetReckoningData()
            : base()
        { 
            
        }
    }
}
