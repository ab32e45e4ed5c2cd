/*
 * Contract for paging state: page size, active index and record count.
 */
namespace ZalvoRa.Core
{
    public interface IPagerInfo
    {
        void SetRecordCount(int value);

        int GetPageSize();

        int GetActiveIndex();

        int GetRecordCount();

    }
}
