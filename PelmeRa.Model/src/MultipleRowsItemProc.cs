/*
 * Extends ItemProc with a search field name and a search value, both set by the constructor, so it
 * can serve as an ISearchMultipleEntry.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    public class MultipleRowsItemProc : ItemProc,ISearchMultipleEntry
    {
        /// <summary>
        /// There is no parameterless constructor, so both values must be supplied whenever an
        /// instance is made.
        /// </summary>
        public MultipleRowsItemProc(string searchField, string searchValue)
        {
            SearchField = searchField;
            SearchValue = searchValue;
        }
        public string SearchField
        {
            get;
            set;
        }
        /// <summary>
        /// 搜索关键值
        /// </summary>
        public string SearchValue
        {
            get;
            set;
        }
    }
}
