/*
 * Returns details tied to a sent verification code: operator and VIP ids, the code itself, a
 * branch name, the message type and the operation type name.
 */
namespace ElleRio.Api
{
    public class SendAuthCodeResponse
    {
        public string OperId { get; set; }
        public string VipId { get; set; }
        /// <summary>
        /// 验证码
        /// </summary>
        public string VerCode { get; set; }
        public string BranchName { get; set; }
        /// <summary>
        /// 短信类型
        /// </summary>
        public string MessageType { get; set; }
        /// <summary>
        /// 操作类型名称
        /// </summary>
        public string OperateTypeName { get; set; }

    }
}
