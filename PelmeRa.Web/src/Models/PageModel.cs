namespace PelmeRa.Web.Models
{
    /// <summary>
    ///  页面模型
    /// </summary>
    public class PageModel
    {
        #region Fields

        /// <summary>
        /// 列表页面实体数据
        /// </summary>
        private object page;

        /// <summary>
        /// 列表页面模型
        /// </summary>
        private object entity;

        /// <summary>
        /// 权限资源是否可用
        /// </summary>
        private PowerItem powerItem;

        /// <summary>
        /// 多级审核权限（包含是否可以前置审核）
        /// </summary>
        private bool isMultiApprove;

        /// <summary>
        /// 多级审核权限
        /// </summary>
        private bool isMultiApproveAuth;

        /// <summary>
        /// 是否可以前置审核权限
        /// </summary>
        private bool isPreApprove;

        #endregion

        #region Properities

        /// <summary>
        /// 列表页面实体数据
        /// </summary>
        public object Page
        {
            // Page and Entity are typed object; readers must cast to the stored type, and a
            // mismatch fails only at run time.
            get { return page; }
            set { page = value; }
        }

        /// <summary>
        /// 列表页面模型
        /// </summary>
        public object Entity
        {
            get { return entity; }
            set { entity = value; }
        }

        /// <summary>
        /// 权限资源是否可用
        /// </summary>
        public PowerItem PowerItem
        {
            get { return powerItem; }
            set { powerItem = value; }
        }

        /// <summary>
        /// 多级审核权限（包含是否可以前置审核）
        /// </summary>
        public bool IsMultiApprove
        {
            // IsMultiApprove, IsMultiApproveAuth and IsPreApprove are separate fields; nothing
            // here derives one from another, so callers set each one they need.
            get { return isMultiApprove; }
            set { isMultiApprove = value; }
        }

        /// <summary>
        /// 多级审核权限
        /// </summary>
        public bool IsMultiApproveAuth
        {
            get { return isMultiApproveAuth; }
            set { isMultiApproveAuth = value; }
        }

        /// <summary>
        /// 是否可以前置审核权限
        /// </summary>
        public bool IsPreApprove
        {
            get { return isPreApprove; }
            set { isPreApprove = value; }
        }

        #endregion
    }
}
