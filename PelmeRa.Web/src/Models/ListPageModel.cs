/*
 * Pairs a permission item with an arbitrary page model object for a list page; both are plain
 * backing-field properties with no checks, so either may be null.
 */
using System.Web;

namespace PelmeRa.Web.Models
{
    public class ListPageModel
    {
        /// <summary>
        /// 权限资源是否可用
        /// </summary>
        private PowerItem powerItem;

        /// <summary>
        /// 列表页面模型
        /// </summary>
        private object pageModel;

        /// <summary>
        /// 权限资源是否可用
        /// </summary>
        public PowerItem PowerItem
        {
            set { this.powerItem = value; }
            get { return this.powerItem; }
        }

        /// <summary>
        /// 列表页面模型
        /// </summary>
        public object PageModel
        {
            set { this.pageModel = value; }
            get { return this.pageModel; }
        }
    }
}
