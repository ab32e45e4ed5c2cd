namespace JalnoVo
{
    /// <summary>
    /// Sys_Log
    /// </summary>
    public class UserLogModel
    {

        #region -> 属性
        /// <summary>
        /// FloweId
        /// </summary>
        public string FloweId { get; set; }

        /// <summary>
        /// FunId
        /// </summary>
        public string FunId { get; set; }

        /// <summary>
        /// operId
        /// </summary>
        public string operId { get; set; }
        /// <summary>
        /// operDate
        /// </summary>
        public string operDate { get; set; }


        /// <summary>
        /// LogInfo
        /// </summary>
        public string LogInfo { get; set; }


        /// <summary>
        /// Sum
        /// </summary>
        public double Sum { get; set; }

        /// <summary>
        /// Sole
        /// </summary>
        public string Sole { get; set; }

        /// <summary>
        /// DutyTime
        /// </summary>
        public string DutyTime { get; set; }

        #endregion
    }
}
