/*
 * Holds a single lowercase key string for the Bi_Pr_Get_Unit procedure.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Bi_Pr_Get_Unit")]
    public class GetUnit : StoredProc
    {
        public string key;
    }
}
