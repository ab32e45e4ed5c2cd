/*
 * Reuses all of RoleController's behaviour and changes only the function id, to "1224".
 */
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Sys
{
    public class RoleAuthController : RoleController
    {
        protected override string GetFuncId()
        {
            return "1224";
        }
    }
}
