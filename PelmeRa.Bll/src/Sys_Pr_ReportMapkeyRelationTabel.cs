/*
 * Passes one lowercase primarykey string to Sys_Pr_ReportMapkeyRelationTabel and has no other
 * members.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Sys_Pr_ReportMapkeyRelationTabel")]
    public class Sys_Pr_ReportMapkeyRelationTabel : StoredProc
    {
        public string primarykey;
    }
}
