namespace PelmeRa.Web.Models
{
    /// <summary>
    ///  多级审核权限控制
    /// </summary>
    public class MultiApproveAuth
    {
        /// <summary>
        ///  是否可以前置审核权限
        /// </summary>
        private bool isMultiApprove;

        /// <summary>
        ///  是否可以多级审核权限
        /// </summary>
        private bool isMultiApproveAuth;

        #region Properities

        /// <summary>
        ///  是否可以前置审核权限
        /// </summary>
        public bool IsPreApprove
        {
            // IsPreApprove reads and writes the field named isMultiApprove; renaming either must
            // keep that pairing.
            get { return isMultiApprove; }
            set { isMultiApprove = value; }
        }

        /// <summary>
        ///  是否可以多级审核权限
        /// </summary>
        public bool IsMultiApproveAuth
        {
            // Both flags start false until set.
            get { return isMultiApproveAuth; }
            set { isMultiApproveAuth = value; }
        }
        #endregion
    }
}
