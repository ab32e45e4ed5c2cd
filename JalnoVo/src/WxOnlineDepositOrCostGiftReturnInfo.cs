using System;

namespace JalnoVo
{
    /// <summary>
    /// 线上储值或者消费赠送返回值
    /// </summary>
    [Serializable]
    public class WxOnlineDepositOrCostGiftReturnInfo
    {
        /// <summary>
        /// 返回结果
        /// </summary>
        public string data { get; set; }

        /// <summary>
        /// 扩展信息
        /// </summary>
        public string extInfo { get; set; }

        /// <summary>
        /// 返回码：如果有错误，返回的代码（0为无异常）
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 返回码：如果有错误，返回的代码
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// 具体错误信息（如果有错误的话）
        /// </summary>
        public string errmsg { get; set; }

        /// <summary>
        /// IsOk
        /// </summary>
        public bool IsOk { get; set; }
    }

}
