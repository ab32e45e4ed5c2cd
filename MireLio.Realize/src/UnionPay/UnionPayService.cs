/*
 * Serves card-payment requests over WCF: merchant validation, card password and balance lookups,
 * payment, return, and return checks. Every public method runs its body through Execute, so thrown
 * exceptions become a Status 0 result carrying the message, and success becomes Status 1 with the
 * data wrapped in a one-element array. Card passwords, the initial password and the new balance
 * passed to payment and return all go through StreamUtil with one shared key. Payment and return
 * also read the CustId software-auth record to decrypt the merchant id returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using ElleRio.Sys;
using MireLio.BLL.Sys;
using MireLio.BLL.UnionPay;
using MireLio.BLL.Vip;
using MireLio.Contract.IUnionPay;
using Quanerel.Core;
using System.Data;
using TellaVan.Model;
using ElleRio.UnionPay;

namespace MireLio.Realize.UnionPay
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class UnionPayService:IUnionPayService
    {
        /// <summary>
        /// Shared by every Encrypt and Decrypt call in this class, so values stored elsewhere must
        /// have been encrypted with this same key.
        /// </summary>
        private const string CardEncryptKey = "12345679";

        /// <summary>
        /// 执行服务中的方法，捕获异常，
        /// </summary>
        /// <typeparam name="T">返回的参数类型</typeparam>
        /// <param name="func">要执行的方法</param>
        /// <returns>执行后返回的参数</returns>
        private ApiResult<T> Execute<T>(Func<ApiResult<T>> func)
        {
            try
            {
                return func();
            }
            catch (Exception ex)
            {
                // The error result still holds one element, default(T), so callers must check
                // Status rather than whether Data is empty.
                return CreateErrorResult(default(T), "执行异常:" + ex.Message);
            }
        }

        /// <summary>
        /// Status 0 marks failure; Data is always a single-element array holding the given value.
        /// </summary>
        private ApiResult<T> CreateErrorResult<T>(T data, string message)
        {
            ApiResult<T> response = new ApiResult<T>();
            response.Data = new T[] { data };
            response.Message = message;
            response.Status = 0;
            return response;
        }

        /// <summary>
        /// Status 1 marks success, with the fixed message "success".
        /// </summary>
        private ApiResult<T> CreateSuccessResult<T>(T data)
        {
            ApiResult<T> response = new ApiResult<T>();
            response.Data = new T[] { data };
            response.Message = "success";
            response.Status = 1;
            return response;
        }

        private ApiResult<T> CreateSuccessResult<T>(T data, string message)
        {
            ApiResult<T> response = new ApiResult<T>();
            response.Data = new T[] { data };
            response.Message = message;
            response.Status = 1;
            return response;
        }


        /// <summary>
        /// 验证商家
        /// </summary>
        /// <param name="request">验证请求参数</param>
        public ApiResult<MerchantValidateResponse> Validate(MerchantValidateRequest request)
        {
            return Execute(() =>
            {
                // Serial is required because it is the value matched against the merchants'
                // registered dog ids below.
                if (string.IsNullOrEmpty(request.Serial))
                {
                    throw new Exception("参数Serial不能为空");
                }
                string initPassWord = SysSettingServ.GetValueById("Vip_ICCard_InitPassword");
                MerchantValidateResponse validateResponse = new MerchantValidateResponse();
                // The response always carries the decrypted initial card password, whether or not
                // the merchant is found.
                validateResponse.CardPassword = StreamUtil.Decrypt(initPassWord, CardEncryptKey);

                // Flag is "Y" when the serial exists as a merchant dog id and "N" otherwise; an
                // unknown merchant is still a successful result.
                if (UnionPayMerchantServ.ExistEncryptDogId(request.Serial))
                {
                    validateResponse.Flag = "Y";
                }
                else
                {
                    validateResponse.Flag = "N";
                }
                return CreateSuccessResult<MerchantValidateResponse>(validateResponse);
            });
        }

        public ApiResult<GetVipPasswordResponse> GetVipPassword(string cardNo)
        {
            return this.Execute(() =>
            {
                DataRow vipRow = VipBiz.GetVipById(cardNo);
                // A missing card is reported as an error result through Execute.
                if (vipRow == null)
                {
                    throw new Exception(string.Format("卡号{0}不存在", cardNo));
                }
                GetVipPasswordResponse response = new GetVipPasswordResponse();
                if (vipRow["Password"] != null)
                {
                    // The stored password is decrypted before return.
                    response.Password = StreamUtil.Decrypt(vipRow["Password"].ToString(), CardEncryptKey);
                }
                else
                {
                    response.Password = "";
                }                
                // Convert.ToInt32 throws on a value it cannot convert, which Execute turns into an
                // error result.
                response.CardFlag = Convert.ToInt32(vipRow["CardFlag"]);
                return CreateSuccessResult<GetVipPasswordResponse>(response);
            });  
        }

        public ApiResult<GetCardBalanceResponse> GetCardBalance(string cardNo)
        {

            return Execute(() =>
            {
                DataRow vipRow = VipBiz.GetVipById(cardNo);
                if (vipRow == null)
                {
                    throw new Exception(string.Format("卡号{0}不存在", cardNo));
                }
                GetCardBalanceResponse response = new GetCardBalanceResponse();
                decimal balance;
                // If Balance does not parse as a decimal, the response keeps its default balance
                // instead of failing.
                if (decimal.TryParse(vipRow["Balance"].ToString(), out balance))
                {
                    response.Balance = balance;
                }
                response.VipName = vipRow["Name"].ToString();
                return CreateSuccessResult<GetCardBalanceResponse>(response);
            });
        }

        public ApiResult<PaymentResponse> Payment(PaymentRequest request)
        {
            return Execute(() =>
            {
                // Rejects the payment when InputAmount is below PayAmount; equal amounts pass and
                // leave a zero balance.
                if (request.InputAmount < request.PayAmount)
                {
                    throw new Exception("余额不足");
                }
                // The auth record is loaded before any flow is written, so a missing CustId stops
                // the payment early.
                SysSoftWareAuth sysSoftWareAuth = SysSoftWareAuthServ.GetSysSoftWareAuth("CustId");//获取商家信息 
                if (sysSoftWareAuth == null)
                {
                    throw new Exception("CustId获取失败");
                }
                // The remaining balance is encrypted up front; for example InputAmount 100 and
                // PayAmount 30 encrypt the string of 70.
                var encryptBalance = StreamUtil.Encrypt((request.InputAmount - request.PayAmount).ToString(), CardEncryptKey);
                // The flow service returns one row whose Balance, FlowId, Integral and
                // TotalIntegral columns fill the response.
                DataRow paymentResultRow = UnionPayFlowServ.Payment(new PaymentParameter
                {
                    BranchId = request.BranchId,
                    CardNo = request.CardNo,
                    OperId = request.OperId,
                    PayAmount = request.PayAmount,
                    PosId = request.PosId,
                    Serial = request.Serial,
                    TicketNo = request.TicketNo,
                    TotalAmount = request.TotalAmount,
                    InputAmount = request.InputAmount,
                    EncryptBalance=encryptBalance
                });

                PaymentResponse paymentResponse = new PaymentResponse();
                paymentResponse.Balance = Convert.ToDecimal(paymentResultRow["Balance"]);
                paymentResponse.FlowId = Convert.ToInt32(paymentResultRow["FlowId"]);
                paymentResponse.Integral = Convert.ToInt32(paymentResultRow["Integral"]);
                // The merchant id is decrypted from the auth record's Value using that record's
                // own key and index.
                paymentResponse.MerchantId = DecryUtil.DecryString(BaseUtil.VarToStr(sysSoftWareAuth.Value), sysSoftWareAuth.EncryKey, sysSoftWareAuth.EncryIndex);
                paymentResponse.TotalIntegral = Convert.ToInt32(paymentResultRow["TotalIntegral"]);


                return CreateSuccessResult<PaymentResponse>(paymentResponse);
            });
        }

        public ApiResult<ReturnResponse> Return(ReturnRequest request)
        {
            return Execute(() =>
            {
                // As in Payment, the merchant record must exist before the return is recorded.
                SysSoftWareAuth sysSoftWareAuth = SysSoftWareAuthServ.GetSysSoftWareAuth("CustId");//获取商家信息 
                if (sysSoftWareAuth == null)
                {
                    throw new Exception("CustId获取失败");
                }
                // Unlike Payment, the new balance adds the returned amount and has no upper check;
                // for example InputAmount 50 and ReturnAmount 20 encrypt the string of 70.
                var encryptBalance = StreamUtil.Encrypt((request.InputAmount + request.ReturnAmount).ToString(), CardEncryptKey);
                DataRow  returnResult = UnionPayFlowServ.Return(new ReturnParameter {
                    Serial=request.Serial,
                    TicketNo=request.TicketNo,
                    OrignalTicketNo=request.OrignalTicketNo,
                    OperId=request.OperId,
                    PosId=request.PosId,
                    BranchId=request.BranchId,
                    ReturnAmount=request.ReturnAmount,
                    InputAmount=request.InputAmount,
                    EncryptBalance=encryptBalance
                });
                // Response fields come from the single row returned by the flow service, with the
                // same column names as in Payment.
                ReturnResponse returnResponse = new ReturnResponse();
                returnResponse.FlowId = Convert.ToInt32(returnResult["FlowId"]);
                returnResponse.Balance = Convert.ToDecimal(returnResult["Balance"]);
                returnResponse.Integral = Convert.ToInt32(returnResult["Integral"]);
                returnResponse.MerchantId = DecryUtil.DecryString(BaseUtil.VarToStr(sysSoftWareAuth.Value), sysSoftWareAuth.EncryKey, sysSoftWareAuth.EncryIndex);
                returnResponse.TotalIntegral = Convert.ToInt32(returnResult["TotalIntegral"]);
                return CreateSuccessResult<ReturnResponse>(returnResponse);
            });
        }

        public ApiResult<CheckReturnResponse> CheckReturnByFlowId(string flowId)
        {
            return Execute(() =>
            {
                if (string.IsNullOrEmpty(flowId)) {
                    throw new Exception("参数flowId不能为空");
                }
                // Only the flow id filter is set, and the first matching record is taken as the
                // payment.
                List<UnionPayFlow> payFlows = UnionPayFlowServ.GetUnionPayFlows(flowId, null, null, null);
                if (payFlows == null || payFlows.Count<1) {
                    throw new Exception(string.Format("不存在序号为{0}的付款记录", flowId));
                }
                var payRecord = payFlows.First();
                // Return records are looked up by the payment's TicketNo in the third filter
                // position.
                List<UnionPayFlow> returnRecords = UnionPayFlowServ.GetUnionPayFlows(null, null, payRecord.TicketNo, null);
                return CreateSuccessResult<CheckReturnResponse>(new CheckReturnResponse { 
                 CardNo=payRecord.CardId,
                 PayAmount=payRecord.PayAmt,
                 TicketNo=payRecord.TicketNo,
                 ReturnAmount=returnRecords.Sum(i=>i.PayAmt),
                 ReturnQuantity=returnRecords.Count
                });
            });
        }

        public ApiResult<CheckReturnResponse> CheckReturnByTicketNo(string ticketNo, string cardNo)
        {
            return Execute(() =>
            {
                if (string.IsNullOrEmpty(ticketNo)) {
                    throw new Exception("参数ticketNo不能为空");
                }

                // Both ticket number and card number are passed as filters; cardNo is not checked
                // for empty.
                List<UnionPayFlow> payFlows = UnionPayFlowServ.GetUnionPayFlows(null, ticketNo, null, cardNo);
                if (payFlows == null || payFlows.Count < 1)
                {
                    throw new Exception(string.Format("不存在小票号为{0},卡号为{1}的付款记录",ticketNo,cardNo));
                }
                var payRecord = payFlows.First();
                // Returns are looked up by the given ticketNo in the third filter position, the
                // same way CheckReturnByFlowId uses the payment's TicketNo.
                List<UnionPayFlow> returnRecords = UnionPayFlowServ.GetUnionPayFlows(null, null, ticketNo, null);
                // Unlike CheckReturnByFlowId, CardNo is not filled in here.
                return CreateSuccessResult<CheckReturnResponse>(new CheckReturnResponse
                {
                    PayAmount = payRecord.PayAmt,
                    TicketNo = payRecord.TicketNo,
                    ReturnAmount = returnRecords.Sum(i => i.PayAmt),
                    ReturnQuantity = returnRecords.Count
                });
            });
        }
    }
}
