namespace PelmeRa.Web.Auth.Evtatix.Model
{
    /// <summary>
    /// 门店信息（登记到授权平台）
    /// </summary>
    public class StoreInfoVo
    {
        /// <summary>
        /// 客户号
        /// </summary>
        public string custId { get; set; }
        /// <summary>
        /// ERP产品类型
        /// </summary>
        public string erpProductType { get; set; }
        /// <summary>
        /// ERP门店编号
        /// </summary>
        public string erpStoreId { get; set; }
        /// <summary>
        /// ERP门店名称
        /// </summary>
        public string erpStoreName { get; set; }
        /// <summary>
        /// ERP门店类型
        /// </summary>
        public string erpStoreType { get; set; }
    }
}
