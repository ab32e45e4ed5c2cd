/*
 * Declares a field name and value pair to search on.
 */
namespace LanteTec.Model
{
    public interface ISearchMultipleEntry
    {
        string SearchField { get; set; }
        string SearchValue { get; set; }
    }
}
