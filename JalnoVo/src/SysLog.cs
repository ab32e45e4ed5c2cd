namespace JalnoVo
{
    /// <summary>
    /// SysLog
    /// </summary>
    public class SysLog
    {
        #region -> 属性
        /// <summary>
        /// FlowId
        /// </summary>
        public double FlowId { get; set; }
        /// <summary>
        /// BranchId
        /// </summary>
        public string BranchId { get; set; }
        /// <summary>
        /// LogType
        /// </summary>
        public string LogType { get; set; }
        /// <summary>
        /// OperId
        /// </summary>
        public string OperId { get; set; }
        /// <summary>
        /// OperName
        /// </summary>
        public string OperName { get; set; }
        /// <summary>
        /// OperDate
        /// </summary>
        public string OperDate { get; set; }
        /// <summary>
        /// FuncName
        /// </summary>
        public string FuncName { get; set; }
        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// TransFlag
        /// </summary>
        public int TransFlag { get; set; }
        /// <summary>
        /// DutyTime
        /// </summary>
        public string DutyTime { get; set; }
        #endregion
    }
}
