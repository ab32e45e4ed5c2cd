/*
 * Carries a single string, ReturnAmtIdNum, as the request's only data.
 */
namespace ElleRio.Api
{
    public class UpdateStateByReturnIdRequest
    {
        /// <summary>
        /// 退回金额订单
        /// </summary>
        public string ReturnAmtIdNum { get; set; }
    }
}
