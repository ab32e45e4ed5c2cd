/*
 * Tags CheckDelete with procedure name Bi_Pr_Delete_Check, holding Type and KeyValue strings plus
 * an int RetParm and a RetMsg string.
 */
using System;
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Delete_Check")]
    public class CheckDelete : StoredProc
    {
        public string Type;
        public string KeyValue;
        public int RetParm;
        public string RetMsg;
    }
}
