using System;

namespace JalnoVo
{
    /// <summary>
    /// ClassSysMacAddr
    /// </summary>
    public class SysMacAddr
    {
        #region -> 属性
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// ApproveDate
        /// </summary>
        public DateTime? ApproveDate { get; set; }
        /// <summary>
        /// ApproveFlag
        /// </summary>
        public string ApproveFlag { get; set; }
        /// <summary>
        /// ApproveOper
        /// </summary>
        public string ApproveOper { get; set; }
        /// <summary>
        /// Func
        /// </summary>
        public string Func { get; set; }
        /// <summary>
        /// MacAddr
        /// </summary>
        public string MacAddr { get; set; }
        /// <summary>
        /// OperBranchId
        /// </summary>
        public string OperBranchId { get; set; }
        /// <summary>
        /// OperDate
        /// </summary>
        public DateTime? OperDate { get; set; }
        /// <summary>
        /// OperId
        /// </summary>
        public string OperId { get; set; }


        #endregion
    }
}
