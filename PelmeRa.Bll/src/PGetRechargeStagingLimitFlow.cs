/*
 * Binds the procedure name Pr_GetRechargeStagingLimitFlow to a StoredProc subclass that adds no
 * fields.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Pr_GetRechargeStagingLimitFlow")]
    public class PGetRechargeStagingLimitFlow : StoredProc
    {          

    }
}
