using System.Collections.Generic;
using System; 
namespace JalnoVo
{
    [Serializable]
    /// <summary>
    /// ERP与购买数据获取支付方式的接口
    /// </summary>
    public class ERPPayWayResult
    {
        /// <summary>
        /// 返回状态码
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// 数据实体
        /// </summary>
        public ERPPayWayData data { get; set; }
        /// <summary>
        /// 返回消息
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 返回结果码
        /// </summary>
        public string resultCode { get; set; }

        /// <summary>
        /// 处理成功或失败状态
        /// </summary>
        public bool success { get; set; }
    }

    /// <summary>
    /// 请求中的数据实体
    /// </summary>
    [Serializable]
    public class ERPPayWayData
    {
        /// <summary>
        /// 命中折扣
        /// </summary>
        public int hitTheTarget { set; get; } = 0;
        /// <summary>
        /// 金额限制0为不限制
        /// </summary>
        public int limitOnOff { set; get; } = 0;

        /// <summary>
        /// 金额
        /// </summary>
        public ERPSwitchDtoData erpSwitchDTO { set; get; } = null;

        /// <summary>
        /// 支付方式
        /// </summary>
        public List<PaymentModeControlsDTOList> paymentModeControlsDTOList { set; get; } = null;
    }
    /// <summary>
    /// Every field defaults to 0, so a missing JSON field reads the same as an explicit 0.
    /// </summary>
    [Serializable]
  public   class ERPSwitchDtoData
    {
        /// <summary>
        /// 值对比对象
        /// </summary>
        public int stickFocus { set; get; } = 0;
        /// <summary>
        /// 是否显示优惠0否1是
        /// </summary>
        public int lookRealAmount { set;  get; } =0;
        /// <summary>
        /// 折扣额
        /// </summary>
        public int amoutDI { set; get; } = 0;
        /// <summary>
        /// 金额开关0 为true
        /// </summary>
        public int payModelLimit { set; get; } = 0;
    }
    /// <summary>
    /// One payment method as sent by the platform, with its mapped store-side code.
    /// </summary>
    [Serializable]
   public class PaymentModeControlsDTOList
    {
        /// <summary>
        /// 展示开关
        /// </summary>
        public int illegalVisual { set; get; } = 0;
        /// <summary>
        /// Backing field of paymentCode. It starts as "", so the getter never returns null unless
        /// null is assigned.
        /// </summary>
        private String payMentCode = "";
      
        /// <summary>
        /// 支付方式编码
        /// </summary>
        public string paymentCode
        {
            get
            {
                return payMentCode;
            }
            set
            {
                payMentCode = value;
                // Mapping: A->A, C->C, D->E, XD->1. Any other value, null included, matches no
                // case and leaves erpPaymentCode as it was, which can be stale from an earlier
                // assignment.
                switch (value)
                {
                    case "A":erpPaymentCode = "A";
                        break;
                    case "C":
                        erpPaymentCode = "C";
                        break;
                    case "D":
                        // Here the code changes: "D" on the platform becomes "E" on the store
                        // side.
                        erpPaymentCode = "E";
                        break;
                    case "XD":
                        // "XD" becomes the digit "1".
                        erpPaymentCode = "1";
                        break;
                }
            }
        }
        /// <summary>
        /// 支付方式名称 
        /// </summary>
        public string paymentName { set; get; } = null;

        /// <summary>
        /// ERP支付代码
        /// </summary>
        public string erpPaymentCode { set; get; }
    }
}
