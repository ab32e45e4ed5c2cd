/*
 * Gives POS clients payment data: it updates payment records by id, lists the payment methods to
 * upload, reads a retail sheet's payments, and syncs payment settings by flow position. Each
 * endpoint passes its arguments to BaseInfoServ and maps table 0 of any returned DataSet to
 * entities.
 */
using System.Collections.Generic;
using System.Data;
using System.Web.Http;
using Quanerel.Core;
using MireLio.BLL.Shop;
using ElleRio.BaseInfo;
using MireLio.Common;
using ElleRio.Sheet;
using ElleRio.Api;

namespace PelmeRa.Web.PosApi.Controllers
{
    /// <summary>
    /// 支付信息相关API控制器
    /// </summary>
    public class PaymentController : BaseApiController
    {
        /// <summary>
        /// 修改支付接口相关信息
        /// </summary>
        /// <param name="request">请求对象</param>
        /// <returns></returns>
        [HttpPost]
        public bool UpdatePayment(UpdatePaymentRequest request)
        {
            return BaseInfoServ.updatePayment(request.Ids);
        }

        /// <summary>
        /// 获取要传给pos的上传的支付方式
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public List<string> GetPosPayMentList()
        {
            return BaseInfoServ.GetPosPayMentList();
        }

        [HttpGet]
        public List<RetailPayEntity> GetRetailPayListById(string id)
        {
            List<RetailPayEntity> LstPay = new List<RetailPayEntity>();
            DataSet ds = BaseInfoServ.GetRetailPayListById(id);
            // Table 0 is read without a check, so the service must return a DataSet with at least
            // one table.
            LstPay = XmlSendResult.ToEntityList<RetailPayEntity>(ds.Tables[0]);
            return LstPay;
        }

        #region 支付
        [HttpGet]
        public SyncListResponse<PaymentEntity> GetPaymentEntityList(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            SyncListResponse<PaymentEntity> result = new SyncListResponse<PaymentEntity>();
            // Only flowId reaches the service. maxFlowId, filled through out, is returned to the
            // caller as the new sync position.
            DataSet ds = BaseInfoServ.GetPayment(flowId, out maxFlowId);
            result.List = XmlSendResult.ToEntityList<PaymentEntity>(ds.Tables[0]);
            result.MaxFlowId = maxFlowId;

            return result;
        }
        #endregion
    }
}
