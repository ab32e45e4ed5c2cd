namespace ZalvoRa.Core
{
    /// <summary>
    /// 分页结果：one page of a list (DataList: a DataTable or an entity list), the record count of
    /// the whole query (TotalCount, from PagerInfo.GetRecordCount) and the totals row (TotalData).
    /// The pickers add the flags the page reads after a barcode/batch lookup.
    /// </summary>
    public partial class PagedList
    {
        public object DataList { get; set; }

        public int TotalCount { get; set; }

        public object TotalData { get; set; }

        /// <summary>批次货品唯一，页面直接带入</summary>
        public bool IsUniqueBatchItem { get; set; }

        /// <summary>条码对应唯一子货品</summary>
        public bool IsUniqueChildItem { get; set; }

        /// <summary>导入已完成，页面不再取下一页</summary>
        public bool IsFinish { get; set; }
    }

    /// <summary>
    /// 分页结果 of a list page whose rows are entities of T.
    /// </summary>
    public partial class PagedList<T> : PagedList
    {
    }
}
