namespace PelmeRa.Model
{
    /// <summary>
    /// 商品批次的请求参数对象
    /// </summary>
    public class SelectBatchParams
    {
        // 批次号
        public string BatchId { get; set; }
    }
}
