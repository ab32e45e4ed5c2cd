/*
 * Defines two commission-scheme controllers on CommSchemeController that differ only in the
 * function ID they report and the CommissionType they set on each new AssCommScheme.
 */
using System.Web;
using System.Web.Mvc;
using PelmeRa.Model;
using PelmeRa.Bll;
using Quanerel.Core;

namespace PelmeRa.Web.Controllers
{
    public class SalesCommSchemeController : CommSchemeController
    {
        protected override string GetFuncId()
        {
            return "0563";
        }

        /// <summary>
        /// This override sets the commission type of a new sales scheme.
        /// </summary>
        protected override void OnNewEntity(AssCommScheme entity)
        {
            entity.CommissionType = "6";
        }
    }
    public class RetailCommSchemeController : CommSchemeController
    {
        protected override string GetFuncId()
        {
            return "0480";
        }
        protected override void OnNewEntity(AssCommScheme entity)
        {
            entity.CommissionType = "1";
        }
    }
    
}
