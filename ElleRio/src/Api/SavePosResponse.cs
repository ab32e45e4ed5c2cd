namespace ElleRio.Api
{
    /// <summary>
    /// Reply to till registration; POSId2 can differ from the POSId that was sent.
    /// </summary>
    public class SavePosResponse
    {
        /// <summary>
        /// 不同机器自动生成相应POSID
        /// </summary>
        public string POSId2 { get; set; }
        /// <summary>
        /// 状态 
        /// 0 加载 
        /// 1 添加
        /// </summary>
        public int State { get; set; }
    }
}
