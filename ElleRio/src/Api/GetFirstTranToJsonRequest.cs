namespace ElleRio.Api
{
    /// <summary>
    /// RequestApi names the endpoint that should run Sql.
    /// </summary>
    public class GetFirstTranToJsonRequest
    {
        /// <summary>
        /// 执行的条件
        /// </summary>
        public string Sql { get; set; }
        /// <summary>
        /// 执行的接口
        /// </summary>
        public string RequestApi { get; set; }
    }
}
