/*
 * Holds four lower-case string fields, type, filter, state and where, for the item lookup by id or
 * name.
 */
namespace ElleRio.Api
{
    /// <summary>
    /// 我要下单-根据id或名称查询商品基础信息-响应
    /// </summary>
    public class GetBaseInfoByIdOrNameResponse
    {
        public string type { get; set; }
        public string filter { get; set; }
        public string state { get; set; }
        public string where { get; set; }
    }
}
