/*
 * Json.NET shapes of the recognition service's replies and requests. Property names are lower-case
 * so they match the JSON field names; on serialisation they are written exactly as declared.
 */
using System.Collections.Generic;

namespace Km_CalculateWeightScale.ObnoRio
{
    /// <summary>
    /// 识别服务的应答；设备接口以status 200为成功，/v1接口以0为成功
    /// </summary>
    public class ObnoRioAIResponse<T>
    {
        /// <summary>
        /// Check status before using data, since a failed reply may leave data at its default.
        /// </summary>
        public int status { get; set; }
        public string message { get; set; }
        public T data { get; set; }
    }

    public class ShopInfo
    {
        public string name { get; set; }
        public string contact { get; set; }
        public string contact_phone { get; set; }
    }

    public class ObnoRioAIRecognitionItem
    {
        public string plu_code { get; set; }
        public string name { get; set; }
        public int price { get; set; }
        public int price_type { get; set; }
        public int stock { get; set; }
        public int is_on { get; set; }
    }

    public class ObnoRioMatchingResponseData
    {
        public List<ObnoRioMatchingResponseItem> items { get; set; }
        public string image_md5 { get; set; }
    }

    public class ObnoRioMatchingResponseItem
    {
        /// <summary>
        /// sku_code is a long in every model here, so codes beyond the int range are kept intact.
        /// </summary>
        public long sku_code { get; set; }
    }

    /// <summary>
    /// Serialised as a request body by Post&lt;T&gt;, so renaming a property changes the field the
    /// service receives.
    /// </summary>
    public class ObnoRioSelectResq
    {
        public long sku_code { get; set; }
        public string image_md5 { get; set; }
        public List<string> image_md5s { get; set; }
        public int choose_result_type { get; set; }
        public string operatorName { get; set; }
        public int weight { get; set; }
    }

    public class PullResponseData
    {
        public long sku_code { get; set; }
        public string full_url { get; set; }
    }
}
