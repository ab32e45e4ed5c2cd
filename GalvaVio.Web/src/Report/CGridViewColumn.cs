/*
 * Describes one report grid column: name, render type, screen and print widths, captions,
 * alignment, sort, formatting, aggregation and grouping. Most setters return the column itself, so
 * calls chain, for example Cap("Total").AggSum().AlignRight(). Width and print width drive
 * Visible: SetWidth(1) hides the column, while SetPrintWidth(1) makes it visible. InitCell resets
 * per-row span state, UpdateAggr accumulates a running total, and GroupBy registers the column
 * with its owning CGridView.
 */
using System;
using System.Web;

namespace GalvaVio.Web.Report
{
	/// <summary>
	/// 描述类：CGridViewColumn
	/// </summary>
	public class CGridViewColumn
	{
		private CGridView _Owner;
		/// <summary>
		/// Stays -1 until assigned through Index.
		/// </summary>
		private int _Index = -1;
		private string _Name;
		private bool _Visible = true;
		private string _Caption = "";
		private string _Caption2 = "";
		/// <summary>
		/// A value of -1 means no fixed width; GetRenderWidth and Cap then derive one for "ch"
		/// columns.
		/// </summary>
		private int _Width;
		private int _PrintWidth;
		/// <summary>
		/// 0 means not grouped; GroupBy sets 1 or -1.
		/// </summary>
		private int _GroupFlag = 0;
		private bool _AutoSpan = false;
		private string _Align = "left";
		private string _Sort;
		private string _FormatString;
		private string _FooterText;//表格脚注
		private string _FooterValue;//自定义脚注
		private bool _IsDate = false;
		private string _Type;
		/// <summary>
		/// A separate total from _AggrValue; only the SumValue property touches it.
		/// </summary>
		private double _SumValue = 0;
		private bool _IsNumber = false;
		private string _AggrMode;
		private bool _AllowClientFilter = true;
		private string _WithKeyField;
		/// <summary>
		/// Running total fed by UpdateAggr and never reset within this class.
		/// </summary>
		private double _AggrValue = 0;
		private bool _Printable = false;
		private int _CellSpan = 0;
		private string _CellValue = null;
		private string _ColDataType = null;
		private bool _IsFrozen = false;
		private string _Scope = null;
		internal bool IsGroupHeader = false;

		internal CGridViewColumn(CGridView owner, string name, string type, int width)
		{
			_Owner = owner;
			_Name = name;
			_Type = type;
			_Width = width;
		}

		/// <summary>
		/// 列唯一Id
		/// </summary>
		public int Id { get; set; }
		/// <summary>
		/// 对象DB默认英文名
		/// </summary>
		public string DefaultColName { get; set; }
		/// <summary>
		/// 详细说明
		/// </summary>
		public string Tip { get; set; }
		public string Scope
		{
			get { return this._Scope; }
			set { this._Scope = value; }
		}
		/// <summary>
		/// 是否冻结该列
		/// </summary>
		public bool IsFrozen
		{
			get { return this._IsFrozen; }
			set { this._IsFrozen = value; }
		}
		/// <summary>
		/// 列对应的对象串码，例: 个人，主部门，主岗位
		/// </summary>
		public string ColumnCode { get; set; }
		/// <summary>
		/// 是否可计算列
		/// </summary>
		public bool IsCalc { get; set; }


		/// <summary>
		/// 列数据类型： bit ,time ,year ,date ,datetime ,int ,double ,file
		/// </summary>
		public string ColDataType
		{
			get { return this._ColDataType; }
		}


		/// <summary>
		/// Clears span and value so that a new run of merged cells can start.
		/// </summary>
		internal void InitCell()
		{
			this._CellSpan = 0;
			this._CellValue = null;
		}


		internal int CellSpan
		{
			get { return this._CellSpan; }
			set { this._CellSpan = value; }
		}
		internal string CellValue
		{
			get { return this._CellValue; }
			set { this._CellValue = value; }
		}

		internal string CurrentRowValue { get; set; }
		internal int StartRowIndex { get; set; }
		internal string StartRowId { get; set; }

		internal int GroupFlag
		{
			get
			{
				return this._GroupFlag;
			}
		}

		#region 只在CGridViewGroup中使用

		internal void OpenIsNumber()
		{
			this._IsNumber = true;
		}

		#endregion 只在CGridViewGroup中使用

		public int Index
		{
			get { return this._Index; }
			set { this._Index = value; }
		}

		internal string WidthKeyField
		{
			get { return this._WithKeyField; }
		}

		public string Align
		{
			get { return this._Align; }
		}

		public string Type
		{
			get { return this._Type; }
		}

		/// <summary>
		/// 是否列为嵌套子表的引用列
		/// </summary>
		public bool IsNestedChildCol
		{
			// True only for the exact type string "sub_row_grid".
			get { return this._Type == "sub_row_grid"; }
		}


		public string Sort
		{
			get { return this._Sort; }
		}

		#region 只在CGridViewGroup中使用

		internal void OpenIsDate()
		{
			this._IsDate = true;
		}

		#endregion 只在CGridViewGroup中使用

		public string FormatString
		{
			get { return this._FormatString; }
		}

		internal string SubLink { get; set; }

		/// <summary>
		/// Strips surrounding single quotes from the key, URL-encodes it and substitutes it for
		/// every "{key}" in SubLink. For example, 'A B' becomes A+B. SubLink must be set first, or
		/// Replace is called on null.
		/// </summary>
		internal string RowSubLink(string key)
		{
			string a = key.Trim('\'');

			a = HttpUtility.UrlEncode(a);
			return SubLink.Replace("{key}", a);
		}


		/// <summary>
		/// Returns the fixed width as text, or "*" when the width is -1 and the type is not "ch".
		/// For "ch" columns at -1, the width is 15 per caption character above 3 characters, else
		/// 18 per character. So "Total" gives 75, "Qty" gives 54 and an empty caption gives 0. The
		/// result is stored back through SetWidth, so later calls return it directly.
		/// </summary>
		internal string GetRenderWidth()
		{
			string w = "*";

			if (this.Width != -1)
			{
				w = this.Width.ToString();
			}
			else if (this.Type == "ch")
			{
				//特别处理中文列宽度在IE里渲染不是Caption.Length*18
				if (this.Caption.Length > 3)
				{
					w = (15 * this.Caption.Length).ToString();
				}
				else
				{
					w = (18 * this.Caption.Length).ToString();
				}
				SetWidth(Convert.ToInt32(w));
			}

			return w;
		}

		/// <summary>
		/// "custom" columns, set by Customize, render as "link"; all other types pass through
		/// unchanged.
		/// </summary>
		internal string GetRenderType()
		{
			string t = this.Type;
			if (t == "custom")
			{
				t = "link";
			}
			return t;
		}

		/// <summary>
		/// True for "sum", "avg" or any other non-empty mode except "count".
		/// </summary>
		internal bool UseAggr { get { return !string.IsNullOrEmpty(_AggrMode) && _AggrMode != "count"; } }

		internal bool IsAutoSpan()
		{
			return this._AutoSpan;
		}

		internal bool GetAllowClientFilter()
		{
			return this._AllowClientFilter;
		}

		internal double SumValue
		{
			get { return this._SumValue; }
			set { this._SumValue = value; }
		}

		/// <summary>
		/// Only width 1 changes Visible; any other width leaves a hidden column hidden.
		/// </summary>
		public CGridViewColumn SetWidth(int width)
		{
			this._Width = width;
			if (this._Width == 1)
			{
				this._Visible = false;
			}
			return this;
		}

		//////////////	汇总信息：begin			//////////////
		public string FooterText
		{
			get { return this._FooterText; }
			set { this._FooterText = value; }
		}
		public string FooterValue
		{
			get { return this._FooterValue; }
			set { this._FooterValue = value; }
		}




		public int GetWidth()
		{
			return this._Width;
		}

		// 直接  列.Visible=true，列.Width=xx，实现隐藏该列，但导出报表中还保持之前的列宽。
		// 在有Print的列，设置SetPrintWidth(1)时，导出报表中，隐藏此列，
		//		没有Print宽度时，按普通的列宽操作。

		/// <summary>
		/// 客户端非导出报表时，生效宽度，但不是列最终的宽度
		/// </summary>
		/// <param name="width"></param>
		/// <returns></returns>
		public CGridViewColumn SetPrintWidth(int width)
		{
			// Width 1 sets Visible to true; other values leave Visible unchanged.
			this._PrintWidth = width;
			if (this._PrintWidth == 1)
			{
				this._Visible = true;
			}
			return this;
		}

		/// <summary>
		/// 作为最终的列宽渲染使用
		/// </summary>
		/// <returns></returns>
		public int GetPrintWidth()
		{
			// 0 means no print width was set, so the screen width is used.
			if (this._PrintWidth != 0)
			{
				return this._PrintWidth;
			}
			else
			{
				return this._Width;
			}
		}

		public CGridViewColumn SetSort(string sort)
		{
			this._Sort = sort;
			return this;
		}

		/// <summary>
		/// 不作该列的排序
		/// </summary>
		/// <returns></returns>
		public CGridViewColumn NoSort()
		{
			// An empty string, unlike null, which means no sort was ever set.
			this._Sort = "";
			return this;
		}

		public CGridViewColumn SetColDataType(string type)
		{
			this._ColDataType = type;
			return this;
		}



		/// <summary>
		/// Does nothing and returns void, so it can only close a chain.
		/// </summary>
		public void End()
		{
		}

		/// <summary>
		/// 按该列分组
		/// </summary>
		public void GroupBy(bool collapse = true)
		{
			// Registers with the owner first; the flag becomes 1 when collapse is true and -1
			// otherwise.
			_Owner.SetGroupColumn(this);
			if (collapse)
			{
				this._GroupFlag = 1;
			}
			else
			{
				this._GroupFlag = -1;
			}
		}

		/// <summary>
		/// 历史原因,没有作用
		/// </summary>
		public bool Printable
		{
			get { return this._Printable; }
			set { this._Printable = value; }
		}

		public CGridViewColumn WithKey(string withKeyField)
		{
			// Read back through the internal WidthKeyField property.
			this._WithKeyField = withKeyField;
			return this;
		}

		public CGridViewColumn Cap(string caption)
		{
			this._Caption = caption;
			// Applies the same caption-based width rule as GetRenderWidth, but only while the
			// width is still -1. A four-character caption gives 72.
			if (this.Type == "ch" && this._Width == -1)
			{
				if (this.Caption.Length > 3)
				{
					this._Width = 15 * this.Caption.Length;
				}
				else
				{
					this._Width = 18 * this.Caption.Length;
				}
			}
			return this;
		}

		public CGridViewColumn Cap2(string caption)
		{
			this._Caption2 = caption;
			return this;
		}

		public CGridViewColumn SetFooterText(string footer)
		{
			this._FooterText = footer;
			return this;
		}

		public CGridViewColumn SetAllowClientFilter(bool allowFilter)
		{
			this._AllowClientFilter = allowFilter;
			return this;
		}

		/// <summary>
		/// 采用定义的格式化串
		/// </summary>
		/// <param name="formatstr"></param>
		/// <returns></returns>
		public CGridViewColumn Format(string formatstr)
		{
			this._FormatString = formatstr;
			return this;
		}

		public CGridViewColumn AggSum()
		{
			this._AggrMode = "sum";
			return this;
		}

		public CGridViewColumn AggCount()
		{
			this._AggrMode = "count";
			return this;
		}

		public CGridViewColumn AggAvg()
		{
			this._AggrMode = "avg";
			return this;
		}

		/// <summary>
		/// 单元格内容居中显示
		/// </summary>
		/// <returns></returns>
		public CGridViewColumn AlignCenter()
		{
			this._Align = "center";
			return this;
		}

		/// <summary>
		/// 单元格内容靠左显示
		/// </summary>
		/// <returns></returns>
		public CGridViewColumn AlignLeft()
		{
			this._Align = "left";
			return this;
		}

		/// <summary>
		/// 单元格内容靠右显示
		/// </summary>
		/// <returns></returns>
		public CGridViewColumn AlignRight()
		{
			this._Align = "right";
			return this;
		}

		/// <summary>
		/// 区域内容一致则合并单元格
		/// </summary>
		/// <returns></returns>
		public CGridViewColumn AutoSpan()
		{
			this._AutoSpan = true;
			return this;
		}

		/// <summary>
		/// 采用客户端定义的自定义列
		/// </summary>
		public void Customize()
		{
			// GetRenderType later reports this column as "link".
			this._Type = "custom";
		}

		public bool IsNumber
		{
			get { return this._IsNumber; }
		}

		public bool IsDate
		{
			get { return this._IsDate; }
		}

		public void UpdateAggr(object value)
		{
			// Adds the value converted by Common.VarToFloat whenever any mode is set, "count"
			// included.
			if (!string.IsNullOrEmpty(AggrMode))
			{
				this._AggrValue = this._AggrValue + Common.VarToFloat(value);
			}
		}

		public string GetAggr()
		{
			// The running total uses default double formatting; FormatString is not applied.
			return this._AggrValue.ToString();
		}


		/// <summary>
		/// 保存汇总行的计算模式，初始汇总行计算的是 “合计”, 但是打印时，根据客户端分页状态， 计算“本页合计”
		/// </summary>
		public string AggrMode
		{
			get { return this._AggrMode; }
			// Accepts any string, which bypasses AggSum, AggCount and AggAvg; UseAggr and
			// UpdateAggr read it directly.
			set { this._AggrMode = value; }
		}

		public string Name
		{
			get { return this._Name; }
		}

		public int Width
		{
			get { return this._Width; }
		}

		public string Color { get; set; }

		public string Caption
		{
			get { return this._Caption; }
		}

		public string Caption2
		{
			get { return this._Caption2; }
		}

		public bool Visible
		{
			get { return this._Visible; }
			set { this._Visible = value; }
		}

		public CGridViewColumn AllowClientFilter(bool value)
		{
			// Same effect as SetAllowClientFilter.
			this._AllowClientFilter = value;
			return this;
		}
	}
}
