/*
 * Carries setup data for order notifications. MSGNotifyModel pairs a settable window handle with
 * nine fixed message IDs, and WMSyncErpStatusModel holds a list of string parameters.
 */
using System;
using System.Collections.Generic;

namespace JalnoVo
{
    [Serializable]
    public class WMInitModel
    {
        public MSGNotifyModel MSGNotify { get; set; }
    }

    [Serializable]
    public class MSGNotifyModel
    {
        public int HWND { get; set; }
        /// <summary>
        /// The nine IDs run consecutively from 6001 to 6009. Each getter returns its constant and
        /// there is no setter, so no caller can change them. A new ID needs a value outside that
        /// range to stay distinct.
        /// </summary>
        public int MSGId_OrderNew
        {
            get { return 6001; }
        }
        public int MSGId_OrderPartRefund
        {
            get { return 6002; }
        }
        public int MSGId_OrderRefund
        {
            get { return 6003; }
        }
        public int MSGId_OrderCancel
        {
            get { return 6004; }
        }
        public int MSGId_OrderServiceFee
        {
            get { return 6005; }
        }
        public int MSGId_OrderAddERP
        {
            get { return 6006; }
        }
        public int MSGId_SortPrint
        {
            get { return 6007; }
        }
        public int MSGId_OrderItemChange
        {
            get { return 6008; }
        }
        public int MSGId_OrderFinish
        {
            get { return 6009; }
        }
    }

    [Serializable]
    public class WMSyncErpStatusModel
    {
        /// <summary>
        /// Null until assigned. Nothing here limits how many strings it holds or what they contain.
        /// </summary>
        public List<string> notifyParams { get; set; }
    }
}
