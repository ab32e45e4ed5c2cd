namespace ElleRio.Api
{
    /// <summary>
    /// filter takes 1 to query stores of the same grade, or 2 to query branch stores.
    /// </summary>
    public class GetStockEntityResponse
    {
        /// <summary>
        /// 操作员ID
        /// </summary>
        public string OperId { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string ItemId { get; set; }
        /// <summary>
        /// 商品条码
        /// </summary>
        public string ItemBarcode { get; set; }
        /// <summary>
        /// 商品名
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 分店ID
        /// </summary>
        public string BranchId { get; set; }
        /// <summary>
        /// PadBranch
        /// </summary>
        public string PosBranch { get; set; }
        ///<summary>
        ///过滤条件1:根据同档位门店查询；2：分店门店查询
        ///</summary>
        public string filter { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public string qty { get; set; }
    }
}
