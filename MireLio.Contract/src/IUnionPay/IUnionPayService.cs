using System;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace MireLio.Contract.IUnionPay
{
    /// <summary>
    /// 银联商务VIP卡接口 - 核心服务契约
    /// </summary>
    /// <remarks>
    /// 封装流程：商户验证 → 查询VIP密码 → 查询卡余额 → POS刷卡 → 消费冲正
    /// </remarks>
    [ServiceContract]
    public interface IUnionPayService
    {
        // ==================== 商户验证 ====================

        /// <summary>
        /// 验证商户身份
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "Validate", Method = "POST",
            RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ApiResult<MerchantValidateResponse> Validate(MerchantValidateRequest request);

        // ==================== VIP密码 ====================

        /// <summary>
        /// 查询VIP卡密码
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetVipPassword/cardNo={cardNo}", ResponseFormat = WebMessageFormat.Json)]
        ApiResult<GetVipPasswordResponse> GetVipPassword(string cardNo);

        // ==================== 卡余额 ====================

        /// <summary>
        /// 查询VIP卡余额
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "GetCardBalance/cardNo={cardNo}", ResponseFormat = WebMessageFormat.Json)]
        ApiResult<GetCardBalanceResponse> GetCardBalance(string cardNo);

        // ==================== POS支付交易 ====================

        /// <summary>
        /// 执行POS联机消费
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "Payment", Method = "POST",
            RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ApiResult<PaymentResponse> Payment(PaymentRequest request);

        // ==================== 消费冲正 ====================

        /// <summary>
        /// 消费冲正（撤销已完成的消费）
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "Return", Method = "POST",
            RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ApiResult<ReturnResponse> Return(ReturnRequest request);

        // ==================== 冲正查询 ====================

        /// <summary>
        /// 通过原流水ID查询冲正结果
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "CheckReturnByFlowId/FlowId={flowId}", ResponseFormat = WebMessageFormat.Json)]
        ApiResult<CheckReturnResponse> CheckReturnByFlowId(string flowId);

        /// <summary>
        /// 通过单号+卡号查询冲正结果
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "CheckReturnByTicketNo/TicketNo={ticketNo}/CardNo={cardNo}",
            ResponseFormat = WebMessageFormat.Json)]
        ApiResult<CheckReturnResponse> CheckReturnByTicketNo(string ticketNo, string cardNo);
    }
}
