/*
 * Describes an integral-to-amount transfer for Transfer_VipCard_IntergralToAmt, with member id,
 * transfer quantities, a transfer flag, an encrypted balance string and operator details.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Transfer_VipCard_IntergralToAmt")]
    public class TransferVip_IntergralToAmt : StoredProc
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public string VipId;
        /// <summary>
        /// The two transfer quantities are doubles, while the balance below is a string.
        /// </summary>
        public double TransIntegral;
        public double TransBalance;
        public string TransferFlag;
        /// <summary>
        /// 可用余额
        /// </summary>
        public string EncryptBalance;
        /// <summary>
        /// 操作人ID
        /// </summary>
        public string OperId;
        /// <summary>
        /// 操作门店ID
        /// </summary>
        public string OperBranchId;
    }
}
