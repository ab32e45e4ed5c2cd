/*
 * Attaches Pr_GetSendToWxDataSet to a StoredProc subclass that declares no members.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Pr_GetSendToWxDataSet")]
    public class PGetSendToWxDataSet:StoredProc
    {          

    }
}
