/*
 * Joins a sequence's items, using each item's ToString, into one string: 1, 2, 3 with ',' gives
 * "1,2,3".
 */
using System.Collections.Generic;

namespace TellaVan.Model
{
    /// <summary>
    /// 列表工具
    /// </summary>
    public static class ListUtil
    {
        /// <summary>
        /// 以分隔符连接列表各项
        /// </summary>
        public static string UnionToStr<T>(IEnumerable<T> list, char separator)
        {
            return string.Join(separator.ToString(), list);
        }
    }
}
