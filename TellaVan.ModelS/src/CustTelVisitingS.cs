using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 客户电话回访模型
    /// </summary>
    public class CustTelVisitingS : EntityS
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 客户编号
        /// </summary>
        public string CustId;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustName;
        /// <summary>
        /// 回访结果，1：同意回访，2：拒绝回访，3：号码错或者停机，4：无法接通
        /// </summary>
        public string VisitingResult;
        /// <summary>
        /// 回访操作员
        /// </summary>
        public string OperId;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark;
    }
}
