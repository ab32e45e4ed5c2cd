/*
 * Holds report paging state: record count, page size and the zero-based active page, exposed both
 * through the IWebPagerInfo getters and setters and through public properties. The page count is
 * derived from the record count and page size, and Reset returns to an empty first page.
 */
namespace VellaVio.Web
{
    public class ReportPagerInfo : IWebPagerInfo
    {
        private int _RecordCount;

        private int _PageSize = 1;

        private int _ActiveIndex;

        /// <summary>
        /// Ceiling division: 0 records gives 0 pages; 21 records with PageSize 10 gives (20 / 10) +
        /// 1 = 3 pages.
        /// </summary>
        private int PageCount
        {
            get
            {
                if (_RecordCount == 0)
                    return 0;
                else
                    return (_RecordCount - 1) / PageSize + 1;
            }
        }

        public int GetRecordCount()
        {
            return _RecordCount;
        }

        public void SetRecordCount(int value)
        {
            // A negative count is clamped to 0 so the page count never goes negative.
            if (value < 0)
                _RecordCount = 0;
            else
                _RecordCount = value;
        }

        public void SetPageSize(int value)
        {
            PageSize = value;
        }

        public int GetPageSize()
        {
            return PageSize;
        }

        public int GetActiveIndex()
        {
            return ActiveIndex;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            SetRecordCount(0);
            // PageSize is left unchanged, so a reset keeps the chosen page size.
            ActiveIndex = 0;
        }


        /// <summary>
        /// 分页尺寸
        /// </summary>
        public int PageSize
        {
            get { return _PageSize; }
            set { _PageSize = value; }
        }

        //当前活动页(从0开始，即为第1页）
        public int ActiveIndex
        {
            get { return _ActiveIndex; }
            set { _ActiveIndex = value; }
        }


    }
}
