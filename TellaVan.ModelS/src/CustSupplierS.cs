using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 客户供应商信息
    /// </summary>
    public class CustSupplierS : EntityS
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 客户编码
        /// </summary>
        public string CustId;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustName;
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string SupplierName;
        /// <summary>
        /// 地区
        /// </summary>
        public string SupplierRegionName;
        /// <summary>
        /// 地址
        /// </summary>
        public string SupplierAddr;
        /// <summary>
        /// 联系人
        /// </summary>
        public string Contacter;
        /// <summary>
        /// 联系人手机号
        /// </summary>
        public string ContacterMobileNum;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
    }
}
