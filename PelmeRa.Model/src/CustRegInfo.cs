/*
 * Carries the fields of a customer registration request as plain properties: company, contact,
 * region, reseller, password, token and validation code. It has no Entity base and no mapping
 * attributes.
 */
namespace PelmeRa.Model
{
    /// <summary>
    /// 注册参数
    /// </summary>
    public class CustRegInfo
    {
        public string companyName { get; set; }
        public string contacterName { get; set; }
        public string contacterMobileNum { get; set; }
        public string businssType { get; set; }
        public string ProvinceName { get; set; }
        public string CityName { get; set; }
        public string resellerId { get; set; }
        public string pwd { get; set; }
        public string token { get; set; }
        public string url { get; set; }
        public string ValidateCode { get; set; }
        /// <summary>
        /// This is the only non-string field, a bool beside resellerId.
        /// </summary>
        public bool disreseller { get; set; }
        public string imgUrl { get; set; }
    }
}
