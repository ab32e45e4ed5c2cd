namespace ZalvoRa.Core
{
    /// <summary>
    /// 分页信息：the page wanted (ActiveIndex, from 0, of PageSize rows) and the record count the
    /// paging query reports back through SetRecordCount.
    /// </summary>
    public class PagerInfo : IPagerInfo
    {
        private int recordCount;

        public int PageSize { get; set; }

        public int ActiveIndex { get; set; }

        public void SetRecordCount(int value)
        {
            recordCount = value;
        }

        public int GetPageSize()
        {
            return PageSize;
        }

        public int GetActiveIndex()
        {
            return ActiveIndex;
        }

        public int GetRecordCount()
        {
            return recordCount;
        }
    }
}
