/*
 * Carries settings and results for member card handling. YsVipInit holds a window handle, message
 * IDs and prefix and suffix strings. YsVipReadMaster wraps a read reply around a YsVipReadDetail.
 * YsVipMake and YsVipMakeResult share the same three fields.
 */
using System;

namespace JalnoVo
{
    [Serializable]
    public class YsVipInit
    {
        public int HWND { get; set; }
        public int CallPos { get; set; }
        /// <summary>
        /// Unlike the fixed IDs in MSGNotifyModel, these message IDs are settable and read 0 when
        /// never assigned.
        /// </summary>
        public int MSGId_ReadCard { get; set; }
        public int MSGId_MakeCard { get; set; }
        public int MSGId_Print { get; set; }
        public string prefix { get; set; }
        public string suffix { get; set; }
        public int IsByLengthDelete { get; set; }
    }

    [Serializable]
    public class YsVipReadMaster
    {
        public int code { get; set; }
        public string msg { get; set; }
        public int HWND { get; set; }
        /// <summary>
        /// Null unless assigned. The code and msg of the reply sit on this outer object, not in the
        /// detail.
        /// </summary>
        public YsVipReadDetail data { get; set; }
    }

    [Serializable]
    public class YsVipReadDetail
    {
        /// <summary>
        /// ERP记录的卡号
        /// </summary>
        public string EntityCard { get; set; }

        /// <summary>
        /// 会员点数
        /// </summary>
        public int CtrlPoint { get; set; }
    }

    [Serializable]
    public class YsVipMakeResult
    {
        /// <summary>
        /// 卡类型 2：实体卡
        /// </summary>
        public int cardType { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string entityCardNumber { get; set; }
        /// <summary>
        /// ERP客户编号
        /// </summary>
        public string cardErpCode { get; set; }
    }

    /// <summary>
    /// Has the same three properties with the same types as YsVipMakeResult. They share no base
    /// type, so copying between them goes field by field.
    /// </summary>
    [Serializable]
    public class YsVipMake
    {
        /// <summary>
        /// 卡类型 2：实体卡
        /// </summary>
        public int cardType { get; set; }
        
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string entityCardNumber { get; set; }
        /// <summary>
        /// ERP客户编号
        /// </summary>
        public string cardErpCode { get; set; }
    }
}
