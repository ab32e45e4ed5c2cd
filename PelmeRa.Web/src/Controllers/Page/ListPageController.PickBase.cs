/*
 * Declares an empty generic ListPageController limited to Entity types, and a PickController whose
 * EntityType property always comes from the overridable DoGetEntityType hook.
 */
using Aspose.Cells;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Web.Auth;
using PelmeRa.Web.ExcelTool;
using PelmeRa.Web.Models;
using BelneFen;
using Newtonsoft.Json;
using System;
using System.Web;
using System.Web.Security;
using log4net;

namespace PelmeRa.Web.Controllers.Page
{
    public partial class ListPageController<T> : ListPageController
        where T:Entity
    {
    }


    public class PickController : BasePageController
    {
        public System.Type EntityType
        {
            get { return DoGetEntityType(); }
        }

        /// <summary>
        /// The base returns null, so EntityType is null unless a derived controller overrides this.
        /// </summary>
        protected virtual System.Type DoGetEntityType()
        {
            return null;
        }

        public PickController()
        {
        }
    }
}
