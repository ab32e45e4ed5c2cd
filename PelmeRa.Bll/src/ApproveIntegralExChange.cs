/*
 * Holds the sheet id for the Vip_Pr_Approve_IntegralExChange procedure and adds no logic of its
 * own.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Vip_Pr_Approve_IntegralExChange")]
    public class ApproveIntegralExChange : StoredProc
    {
        public string SheetId;
    }
}
