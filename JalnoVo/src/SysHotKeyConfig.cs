namespace JalnoVo
{
    /// <summary>
    /// SysHotKeyConfig
    /// </summary>
    public class SysHotKeyConfig
    {
        #region -> 属性
        /// <summary>
        /// FuncId
        /// </summary>
        public int FuncId { get; set; }
        /// <summary>
        /// FuncName
        /// </summary>
        public string FuncName { get; set; }
        /// <summary>
        /// KeyCode
        /// </summary>
        public int? KeyCode { get; set; }
        /// <summary>
        /// KeyName
        /// </summary>
        public string KeyName { get; set; }
        /// <summary>
        /// FuncDesc
        /// </summary>
        public string FuncDesc { get; set; }
        #endregion
    }
}
