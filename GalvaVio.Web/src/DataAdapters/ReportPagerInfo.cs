/*
 * Paging state for reports behind IWebPagerInfo. It holds a record count clamped at zero, a page
 * size that defaults to 1, and an active page index. Reset clears the count and the index but
 * keeps the page size.
 */
using VellaVio.Web;

namespace GalvaVio.Web.DataAdapters
{
	/// <summary>
	/// 描述类：ReportPagerInfo
	/// </summary>
	public class ReportPagerInfo : IWebPagerInfo
	{
		private int _RecordCount = 0;

		private int _PageSize = 1;
		private int _ActiveIndex = 0;

		private int PageCount
		{
			get
			{
				if (this._RecordCount == 0) { return 0; }
				// Ceiling division: 0 records gives 0 pages, and 25 records at page size 10 gives
				// (24 / 10) + 1 = 3. PageSize must be positive here.
				return (this._RecordCount - 1) / PageSize + 1;
			}
		}

		public int PageSize
		{
			get { return this._PageSize; }
			set { this._PageSize = value; }
		}

		public int ActiveIndex
		{
			get { return this._ActiveIndex; }
			set { this._ActiveIndex = value; }
		}

		#region IWebPagerInfo 成员

		public int GetRecordCount()
		{
			return this._RecordCount;
		}

		public void SetRecordCount(int value)
		{
			// Negative counts are stored as 0.
			if (value < 0) { this._RecordCount = 0; } else { this._RecordCount = value; }
		}

		public void SetPageSize(int value)
		{
			this.PageSize = value;
		}

		public int GetPageSize()
		{
			return this.PageSize;
		}

		public int GetActiveIndex()
		{
			return this.ActiveIndex;
		}

		#endregion IWebPagerInfo 成员

		public void Reset()
		{
			this.SetRecordCount(0);
			this.ActiveIndex = 0;
		}
	}
}
