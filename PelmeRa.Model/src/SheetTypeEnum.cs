namespace PelmeRa.Model
{
    /// <summary>
    /// 单据类型编码. The codes are the Type/SheetType values the sheets carry and the prefixes
    /// their numbers are drawn with; the business layer compares them with the sheet type it is
    /// given, so they are plain strings.
    /// </summary>
    public static class SheetTypeEnum
    {
        /// <summary>采购单</summary>
        public const string PO = "PO";
        /// <summary>采购单退货</summary>
        public const string PI = "PI";
        /// <summary>组拆单</summary>
        public const string GI = "GI";
        /// <summary>采购委外单</summary>
        public const string PY = "PY";
        /// <summary>调拨单</summary>
        public const string RO = "RO";
        /// <summary>采购直通单</summary>
        public const string PZ = "PZ";
        /// <summary>盘点单</summary>
        public const string IO = "IO";
        /// <summary>销售单</summary>
        public const string SI = "SI";
        /// <summary>组合促销单</summary>
        public const string PA = "PA";
        /// <summary>调拨退库单</summary>
        public const string RI = "RI";
        /// <summary>销售出库单</summary>
        public const string SO = "SO";
        /// <summary>销售退库单</summary>
        public const string SR = "SR";
        /// <summary>采购申请</summary>
        public const string PF = "PF";
        /// <summary>采购直通</summary>
        public const string PE = "PE";
        /// <summary>比价单</summary>
        public const string BJ = "BJ";
        /// <summary>询价单</summary>
        public const string XJ = "XJ";
        /// <summary>直调单</summary>
        public const string ZC = "ZC";
        /// <summary>直通单</summary>
        public const string ZP = "ZP";
        /// <summary>采购预留</summary>
        public const string PQ = "PQ";
        /// <summary>采购报价</summary>
        public const string PJ = "PJ";
        /// <summary>积分调整单</summary>
        public const string VD = "VD";
        /// <summary>销售换单</summary>
        public const string SA = "SA";
        /// <summary>门店配送出库</summary>
        public const string DS = "DS";
        public const string DI = "DI";
        public const string DQ = "DQ";
        public const string DP = "DP";
        /// <summary>报损单</summary>
        public const string IU = "IU";
        public const string DR = "DR";
        public const string TA = "TA";
        public const string TB = "TB";
        public const string TR = "TR";
    }
}
