using System.Data.Common;
using System.Data.SqlClient;

using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model
{
	/// <summary>
	/// 营业员信息类
	/// </summary>
	[Desc("营业员")]
	[Table("Assistant" )]
	[JoinTables(
		@"left join Dict:OpratorStatus c on c.Id = a.Status
                 ")]
	public class Assistant : Entity
	{
		/// <summary>
		/// 营业员编码
		/// </summary>
		[PK()]
		[Desc("营业员编码")]
		public string Id
		{
			get;
			set;
		}

		/// <summary>
		/// 营业员姓名
		/// </summary>
		[Desc("营业员姓名")]
		public string Name
		{
			get;
			set;
		}

		/// <summary>
		/// 手机号码
		/// </summary>
		[Desc("手机号码")]
		public string Mobile
		{
			get;
			set;
		}

		/// <summary>
		/// 机构编码
		/// </summary>
		[Desc("机构编码")]
		public string BranchId
		{
			get;
			set;
		}

		/// <summary>
		/// 提成比例
		/// </summary>
		[Desc("提成比例")]
		public double CommissionRate
		{
			// Rate for this assistant. Brand rates are kept separately in ItemBrandCommission.
			get;
			set;
		}

		/// <summary>
		/// 状态
		/// </summary>
		[Desc("状态")]
		public string Status
		{
			// Status code, resolved to a display name through the OpratorStatus dictionary.
			get;
			set;
		}
		/// <summary>
		/// 状态
		/// </summary>
		[Desc("状态")]
		[Derive("c.Name")]
		public string StatusName
		{
			get;
			set;
		}

	}
}
