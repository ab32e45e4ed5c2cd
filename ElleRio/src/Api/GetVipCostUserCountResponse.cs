/*
 * Response returning its results as an untyped DataTable, with an error message string alongside.
 */
namespace ElleRio.Api
{
    public class GetVipCostUserCountResponse
    {
        public System.Data.DataTable Data { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrMsg { get; set; }
    }
}
