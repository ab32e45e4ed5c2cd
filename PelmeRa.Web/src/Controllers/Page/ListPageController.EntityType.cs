/*
 * Makes the generic list page controller report its type argument T, constrained to Entity,
 * through the base controller's entity-type override.
 */
using PelmeRa.Model;
using LanteTec.Model;
using System;
using System.Web.Mvc;
using System.Web.UI;

namespace PelmeRa.Web.Controllers.Page
{
    /// <summary>
    /// 列表显示
    /// </summary>
    public partial class ListPageController<T> : ListPageController where T : Entity
    {
        /// <summary>
        /// 获取页面Model实体
        /// </summary>
        /// <returns></returns>
        protected override Type DoGetEntityType()
        {
            // Comes from the generic argument alone, so no instance or request data is needed.
            return typeof(T);
        }
    }
}
