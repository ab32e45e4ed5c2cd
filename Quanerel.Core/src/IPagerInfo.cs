/*
 * Lets paging code read page size and active index and report the total record count.
 */
namespace Quanerel.Core
{
    public interface IPagerInfo
    {
        void SetRecordCount(int value);

        int GetPageSize();

        /// <summary>
        /// 获取当前活动的页数。
        /// </summary>
        /// <returns></returns>
        int GetActiveIndex();
    }
}
