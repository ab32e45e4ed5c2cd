namespace JalnoVo
{
    /// <summary>
    /// ItemCls
    /// </summary>
    public class ItemCls
    {
        #region → 属性
        /// <summary>
        /// 商品分类ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///商品类别名称
        /// </summary>
        public string ItemClsName { get; set; }

        /// <summary>
        ///父级ID
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        ///pos是否销售
        /// </summary>
        public string PosSale { get; set; }

        /// <summary>
        ///级别
        /// </summary>
        public string Level { get; set; }

        /// <summary>
        ///库存负值
        /// </summary>
        public string StockNegative { get; set; }

        /// <summary>
        ///排序级别
        /// </summary>
        public int SortLevel { get; set; }

        /// <summary>
        ///pos厨房打印
        /// </summary>
        public string PosKitchenPrint { get; set; }
        /// <summary>
        /// 普通查询标识
        /// </summary>
        public string EnquiryFlag { get; set; }

        #endregion
    }

    /// <summary>
    /// 商品品牌
    /// </summary>
    public class ItemBrand
    {
        /// <summary>
        /// 商品品牌ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///商品品牌名称
        /// </summary>
        public string ItemBrandName { get; set; }

    }

}
