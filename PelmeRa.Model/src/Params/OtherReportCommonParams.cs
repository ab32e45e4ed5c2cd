/*
 * Carries the caller-defined sort field for other report queries.
 */
namespace PelmeRa.Model.Params
{
    public class OtherReportCommonParams
    {
        /// <summary>
        ///客户自定义排序字段
        /// </summary>
        public string CustomOrderByField { get; set; }
    }
}
