/*
 * Presents two kinds of data through IDataSource so display code can read rows and cells the same
 * way whatever their origin. EntityListSource reads a generic list and resolves each cell by
 * reflection on the list's element type. DataTableSource reads rows of a DataTable, optionally
 * limited to a window that starts at a row offset. A caller asks GetItemCount, fetches each item
 * by index with GetItemObject, then passes that item back with a column name to GetCellValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace VellaVio.Web
{
    /// <summary>
    /// 实体列表，实现IDataSource，用于界面显示输出
    /// </summary>
    public class EntityListSource : IDataSource
    {
        //拥有者(绑定的列表对象）
        private IList _Owner;

        //列表中的元素类型
        private Type _EntityType;

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityListSource(IList owner)
        {
            _Owner = owner;
            // The element type is the first generic argument of the list's runtime type, so owner
            // must be a generic list such as List<T>; a non-generic IList has no generic arguments
            // and the index throws.
            _EntityType = owner.GetType().GetGenericArguments()[0];
        }

        #region 实现IDataSource的接口

        int IDataSource.GetItemCount()
        {
            return _Owner.Count;
        }

        object IDataSource.GetItemObject(int itemIndex)
        {
            return _Owner[itemIndex];
        }

        Type IDataSource.GetCellValueType(string cellName)
        {
            // cellName must name a public property of the element type; otherwise GetProperty
            // returns null and the property access throws.
            return _EntityType.GetProperty(cellName).PropertyType;
        }

        object IDataSource.GetCellValue(object item, string cellName)
        {
            return _EntityType.GetProperty(cellName).GetValue(item, null);
        }

        #endregion

    }
    /// <summary>
    /// datatable的数据源
    /// </summary>
    public class DataTableSource : IDataSource
    {
        //拥有者(绑定的列表对象）
        private DataTable _Owner;

        private int _PageSize;

        private int _PosStart;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataTableSource(DataTable owner, int posStart = 0, int pageSize = -1)
        {
            _Owner = owner;
            _PosStart = posStart;
            _PageSize = pageSize;
        }

        #region 实现IDataSource的接口

        int IDataSource.GetItemCount()
        {
            // A page size of -1, the default, means no paging: every row of the table is an item.
            if (_PageSize == -1)
            {
                return _Owner.Rows.Count;
            }

            // The last window may be short, e.g. 25 rows, start 20, size 10 gives 25 - 20 = 5
            // items instead of 10.
            if (_PosStart + _PageSize > _Owner.Rows.Count)
            {
                return _Owner.Rows.Count - _PosStart;
            }

            return _PageSize;

        }

        object IDataSource.GetItemObject(int itemIndex)
        {
            // itemIndex counts from the window start, so index 0 with _PosStart 20 returns table
            // row 20.
            return _Owner.Rows[_PosStart + itemIndex];
        }

        Type IDataSource.GetCellValueType(string cellName)
        {
            DataColumn dc = _Owner.Columns[cellName];
            if (dc == null)
                throw new Exception(string.Format("返回结果中不存在【{0}】列", cellName));
            return dc.DataType;
        }

        object IDataSource.GetCellValue(object item, string cellName)
        {
            // item must be a DataRow, as returned by GetItemObject; the as cast yields null for
            // anything else.
            return (item as DataRow)[cellName];
        }

        #endregion

    }
}
