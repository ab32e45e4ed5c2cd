/*
 * Holds type, item, branch and batch id strings for sys_pr_get_BatchId, all null until assigned.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("sys_pr_get_BatchId")]
    public class Sys_Pr_Get_BatchId : StoredProc
    {
        public string Type;
        public string ItemId;
        public string BranchId;
        public string BatchId;
    }
}
