/*
 * Collects the column definitions and display switches of a client-side grid before it is
 * rendered. Every Add*Column method goes through AddColumn, which builds the column, captions it
 * with its field name, left-aligns it and appends it to _Columns. Type-specific settings are then
 * layered on through chained calls. Lookups by field name walk _Columns in insertion order and
 * take the first match: GetColumnHelper throws when nothing matches, and FindColumn returns null.
 * The visible-column list is built on first read and then cached, so column visibility must be
 * settled before VisibleColumns or GetVisibleColNames is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace GalvaVio.Web.Report
{
    /// <summary>
    ///   可渲染的Grid
    /// </summary>
    public class CGridView
    {
        //##############     -成员变量-     ###############
        private List<CGridViewColumn> _Columns = new List<CGridViewColumn>();
        /// <summary>
        /// Stays null until SetupVisibleColumns fills it. Once filled it is never rebuilt, so later
        /// additions, removals or visibility changes do not show up in it.
        /// </summary>
        List<CGridViewColumn> _VisibleColumns = null;
        List<CGridViewMenuItem> _MenuItems = new List<CGridViewMenuItem>();
        List<CGridViewSpanRow> _SpanRows = new List<CGridViewSpanRow>();
        /// <summary>
        /// Set only through the internal SetGroupColumn.
        /// </summary>
        CGridViewColumn _GroupColumn = null;
        /// <summary>
        /// The column registered by AddNoColumn; it stays null until that method runs.
        /// </summary>
        CGridViewColumn _Counter = null;
        string _GridBoxDiv = "";
        string _GridCompName = "";
        string _FuncAfterSelect = "";
        bool _EnableClientFilter = true;
        bool _HeaderVisible = true;
        private bool _OpenFooter = false;
        private bool _ShowAllFooter = false;
        /// <summary>
        /// -1 means no multi-select column has been added; AddMultiSelectColumn sets it to 0.
        /// </summary>
        int _MultiSelectCol = -1;
        bool _HasIndexed = false;
        StringBuilder _DblClickScripts = new StringBuilder();
        StringBuilder _DataLoadedScripts = new StringBuilder();
        StringBuilder _SubLoadedScripts = new StringBuilder();
        StringBuilder _RowSelectedScripts = new StringBuilder();
        string _OnClientRowCreated = "null";
        /// <summary>
        /// -1 until SplitAt stores a value.
        /// </summary>
        int _SplitAt = -1;
        bool _AllowSort = true;
        bool _UseActiveRowId = true;
        bool _NumberColAsZero = true;
        string _PagedUrl;
        bool _UsePager;

        public bool UsePager
        {
            get { return _UsePager; }
            set { _UsePager = value; }
        }

        public bool NumberColAsZero
        {
            get { return _NumberColAsZero; }
            set { _NumberColAsZero = value; }
        }

        public bool SkipChildSort
        {
            get { return _SkipChildSort; }
            set { _SkipChildSort = value; }
        }


        /// <summary>
        /// 多选器选中的记录集
        /// </summary>
        private string _MultiSelectedKeys;

        private bool _SaveGridKeys = false;

        private string _KeyField = null;

        private bool _KeepSortMode = false;

        private bool _UseRowSpanMode = false;

        private bool _AllowClientFilter = false;


        private bool _DynMode = false;

        private bool _AdjustColWidth = false;

        private bool _OpenXiaoJi = false;

        /// <summary>
        /// 启用智能呈现
        /// </summary>
        private bool _EnableSmartRendering = false;

        /// <summary>
        /// 禁止孙表创建排序功能
        /// </summary>
        private bool _SkipChildSort = false;

        //##################   -Private Methods-  #######################
        private void SetupVisibleColumns()
        {
            // The null check makes the filter run once per instance, and every later call returns
            // the cached list as it stood then.
            if (_VisibleColumns == null)
            {
                _VisibleColumns = new List<CGridViewColumn>();
                foreach (CGridViewColumn c in _Columns)
                {
                    if (c.Visible)
                    {
                        _VisibleColumns.Add(c);
                    }
                }
            }
        }
        private CGridViewColumn AddColumn(string type, string columnName, int width)
        {
            // The width passes straight into the column; AddCheckBoxColumn passes -1 here.
            CGridViewColumn gc = new CGridViewColumn(this, columnName, type, width);
            // The field name doubles as the caption until a caller overrides it with Cap.
            gc.Cap(columnName);
            gc.AlignLeft();
            _Columns.Add(gc);
            return gc;
        }
        internal void SetGroupColumn(CGridViewColumn c)
        {
            _GroupColumn = c;
        }
        public bool HeaderVisible
        {
            get { return _HeaderVisible; }
            set { _HeaderVisible = value; }
        }
        public bool UseRowSpanMode
        {
            get { return _UseRowSpanMode; }
            set { _UseRowSpanMode = value; }
        }
        /// <summary>
        /// showAll is stored in _ShowAllFooter. A later call with showAll true does not clear the
        /// _OpenXiaoJi switch set by an earlier call with showAll false.
        /// </summary>
        public void OpenFooter(bool showAll = false)
        {
            _OpenFooter = true;
            _ShowAllFooter = showAll;
            if(!showAll)    //启动局部【小计】时，通知局部_OpenXiaoJi也被启动
                _OpenXiaoJi = true;
        }
        /// <summary>
        /// Grid的列名称对应的字段是否可以排序的标志
        /// </summary>
        public bool AllowSort
        {
            get { return _AllowSort; }
            set { _AllowSort = value; }

        }
        public bool AllowClientFilter
        {
            get { return _AllowClientFilter; }
            set { _AllowClientFilter = value; }
        }
        public bool EnableSmartRendering
        {
            get { return _EnableSmartRendering; }
            set { _EnableSmartRendering = value; }
        }

        public bool AdjustColWidth
        {
            get { return _AdjustColWidth; }
            set { _AdjustColWidth = value; }
        }
        public bool UseFooterFree
        {
            get;
            set;
        }
        public bool UseActiveRowId
        {
            get { return _UseActiveRowId; }
            set { _UseActiveRowId = value; }
        }


        public List<CGridViewColumn> Columns
        {
            get
            {
                return _Columns;
            }
        }
        public CGridViewColumn AddChildColumn(string subLink, bool child = false)
        {
            string cap = "";
            if (!child) cap = "&nbsp";
            // The "&nbsp" caption has no semicolon and is used for top-level grids. Child grids
            // get an empty caption. Sorting is disabled, because this column holds no data.
            CGridViewColumn c = AddColumn("sub_row_grid", "subrow", 30).AlignRight().Cap(cap);
            c.SubLink = subLink;
            c.NoSort();
            return c;
        }

        /// <summary>
        /// 增加一个简单的null值兼容列
        /// </summary>
        /// <param name="text"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public CGridViewColumn AddTextColumn(string columnName, int width)
        {
            // Text columns are read-only ("ro") and sort as strings; the one-argument overload
            // below uses width 60.
            return AddColumn("ro", columnName, width).SetSort("str");
        }

        /// <summary>
        /// 文本列
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public CGridViewColumn AddTextColumn(string columnName)
        {
            return AddTextColumn(columnName, 60);
        }

        /// <summary>
        /// 数值列（右对齐）
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public CGridViewColumn AddNumColumn(string columnName, int width, String color = "")
        {
            // Starts from a plain text column (width 60, string sort) and then overrides width,
            // alignment and sort type. For example, AddNumColumn("Qty", 80) ends as an "ro" column
            // 80 wide, right-aligned and sorting as "int". Color stays "" when it is not given.
            CGridViewColumn c = AddTextColumn(columnName);
            c.Color = color;
            c.SetWidth(width).AlignRight().SetSort("int");
            c.OpenIsNumber();
            return c;
        }
        /// <summary>
        /// 数值列 默认宽度
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public CGridViewColumn AddNumColumn(string columnName)
        {
            return AddNumColumn(columnName, 60);
        }

        /// <summary>
        /// 日期列的值会被格式化
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public CGridViewColumn AddDateColumn(string columnName)
        {

            // The yyyy-MM-dd format puts year, month and day in fixed-width order, so sorting the
            // formatted text as strings gives chronological order.
            CGridViewColumn c = AddTextColumn(columnName, 70).Format("yyyy-MM-dd").SetSort("str");
            c.OpenIsDate();//支持日期 0000-00-00之类的
            return c;
        }

        /// <summary>
        /// 日期时间列
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public CGridViewColumn AddDateTimeColumn(string columnName)
        {

            // Width 110 fits the longer date-and-time text, and the fixed-width format keeps
            // string sorting chronological, as in AddDateColumn.
            CGridViewColumn c = AddTextColumn(columnName, 110).Format("yyyy-MM-dd HH:mm:ss").SetSort("str");
            c.OpenIsDate();//支持日期 0000-00-00之类的
            return c;
        }

        /// <summary>
        /// 增加一个选择列
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public CGridViewColumn AddCheckBoxColumn(string columnName)
        {
            // Width -1 is handed to AddColumn unchanged; the overload below replaces it through
            // SetWidth.
            return AddColumn("ch", columnName, -1).AlignCenter().SetSort("int");
        }

        public CGridViewColumn AddCheckBoxColumn(string columnName, int width)
        {
            return AddColumn("ch", columnName, -1).AlignCenter().SetWidth(width).SetSort("int");
        }

        public CGridViewColumn AddMultiSelectColumn()
        {
            // The "#master_checkbox" caption replaces the field name as header text, and sorting
            // is off ("na").
            CGridViewColumn mc = AddColumn("ch", "MultiSelect", 45).AlignCenter().SetSort("na").Cap("#master_checkbox");
            _MultiSelectCol = 0;
            return mc;
        }


        /// <summary>
        /// 增加一个通过自定义函数进行格式化的列
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="caption"></param>
        /// <returns></returns>
        public CGridViewColumn AddCustomColumn(string columnName, string caption, int width)
        {
            return AddColumn("custom", columnName, width).Cap(caption);
        }

        /// <summary>
        /// 增加一个计数列
        /// </summary>
        /// <returns></returns>
        public CGridViewColumn AddNoColumn()
        {
            // An existing "NO" column is reused, so repeated calls never add a second counter
            // column. A newly created one is centred, unsortable and captioned "NULL".
            CGridViewColumn cn = _Columns.FirstOrDefault(t => t.Name == "NO");

            if(cn == null)
                cn = AddColumn("cntr", "NO", 30).AlignCenter().SetSort("na").Cap("NULL");
            _Counter = cn;
            return cn;
        }


        /// <summary>
        /// 根据原字段名称获得一个列
        /// 如果没有则抛出异常
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public CGridViewColumn GetColumnHelper(string columnName)
        {
            CGridViewColumn gc = null;
            foreach (CGridViewColumn c in _Columns)
            {
                // Names are compared with case-sensitive ordinal string equality, and the first
                // column in insertion order wins.
                if (c.Name == columnName)
                {
                    gc = c;
                    break;
                }
            }
            if (gc == null)
            {
                throw new Exception("没有找到命名为" + columnName + "的列！");
            }
            return gc;
        }
        public int GetColumnIndex(string columnName)
        {
            // Throws through GetColumnHelper when the name is unknown.
            return GetColumnHelper(columnName).Index;
        }
        /// <summary>
        /// 删除列
        /// </summary>
        /// <param name="columnName"></param>
        public void RemoveColumn(string columnName)
        {
            // Throws when the name is unknown rather than ignoring it. Removal does not touch a
            // visible-column list that has already been built.
            CGridViewColumn gc = GetColumnHelper(columnName);
            Columns.Remove(gc);
        }

        /// <summary>
        /// 得到可见列的名称
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public List<string> GetVisibleColNames()
        {
            return VisibleColumns.Select(t => t.Name).ToList();
        }

        /// <summary>
        /// 得到可见列集合
        /// </summary>
        public List<CGridViewColumn> VisibleColumns
        {
            get
            {
                SetupVisibleColumns();
                return _VisibleColumns;
            }
        }
        /// <summary>
        /// 找到一个列
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public CGridViewColumn FindColumn(string columnName)
        {
            // Same search as GetColumnHelper, but it returns null instead of throwing. SetTotal
            // relies on this to skip fields that have no grid column.
            CGridViewColumn gc = null;
            foreach (CGridViewColumn c in _Columns)
            {
                if (c.Name == columnName)
                {
                    gc = c;
                    break;
                }
            }
            return gc;
        }
        
        /// <summary>
        /// 设置总计
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public void SetTotal(DataTable dt)
        {
            // A null or empty totals table leaves every footer value as it was.
            if (dt == null) return;
            if (dt.Rows.Count == 0) return;
            DataRow r = dt.Rows[0];
            // Only the first row is read. Each data column whose name matches a grid column sets
            // that grid column's footer to the row's value passed through Common.VarToStr, and
            // unmatched data columns are ignored. With data columns Qty and Note and a grid
            // holding only Qty, only Qty's footer changes.
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                string s = dt.Columns[i].ColumnName;
                CGridViewColumn gc = FindColumn(s);
                if (gc != null)
                    gc.FooterValue = Common.VarToStr(r[s]);
            }
        }
        /// <summary>
        /// 指定数据表的keyField (对于多层表头，应该指定末级子表的keyField)
        /// </summary>
        public void SetKeyField(string keyField)
        {
            // Only stored here.
            _KeyField = keyField;
        }
        /// <summary>
        /// 设置分页
        /// </summary>
        public void SplitAt(int value)
        {
            // Only stored here; -1 is the unset default.
            _SplitAt = value;
        }
    }
}
