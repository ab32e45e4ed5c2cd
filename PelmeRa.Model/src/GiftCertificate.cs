using System;
using System.Data.SqlClient;
using System.Data.Common;

using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model
{
	/// <summary>
	/// 礼券信息类
	/// </summary>
	[Desc("礼券信息")]
	[Table("GiftCertificate")]
	[UserFilter("a.OperBranchId")]
	[JoinTables(
		@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.DispenseOper 
                   left join Branch e on e.Id = a.DispenseBranchId
                   left join Branch f on f.Id = a.OperBranchId
                   left join Dict:GiftCertificateStatus d on d.Id = a.Status ")]
	[OrderBy(" a.OperDate desc ")]
	public class GiftCertificate : Entity
	{
		/// <summary>
		/// 编码
		/// </summary>
		[PK()]
		[Desc("编码")]
		public string Id
		{
			get;
			set;
		}

		/// <summary>
		/// 面值
		/// </summary>
		[Desc("面值")]
		public double ParValue
		{
			get;
			set;
		}

		/// <summary>
		/// 开始有效日期
		/// </summary>
		[Desc("开始有效日期")]
		public DateTime BeginDate
		{
			get;
			set;
		}

		/// <summary>
		/// 结束有效日期
		/// </summary>
		[Desc("结束有效日期")]
		public DateTime EndDate
		{
			// Start and end of validity are stored separately.
			get;
			set;
		}

		/// <summary>
		/// 状态
		/// </summary>
		[Desc("状态")]
		public string Status
		{
			// Status code, resolved to a display name through the GiftCertificateStatus
			// dictionary.
			get;
			set;
		}

		/// <summary>
		/// 状态
		/// </summary>
		[Desc("状态")]
		[Derive("d.Name")]
		public string StatusName
		{
			get;
			set;
		}

		/// <summary>
		/// 制作人
		/// </summary>
		[Desc("制作人")]
		public string OperId
		{
			get;
			set;
		}
		/// <summary>
		/// 制作人名称
		/// </summary>
		[Desc("制作人")]
		[Derive("b.Name")]
		public string OperName
		{
			get;
			set;
		}

		/// <summary>
		/// 制作日期
		/// </summary>
		[Desc("制作日期")]
		public DateTime OperDate
		{
			get;
			set;
		}

		/// <summary>
		/// 制作机构
		/// </summary>
		[Desc("制作机构")]
		public string OperBranchId
		{
			// Voucher lists are filtered by this making branch through UserFilter, not by the
			// dispensing branch.
			get;
			set;
		}

		/// <summary>
		/// 制作机构名称
		/// </summary>
		[Desc("制作机构")]
		[Derive("f.Name")]
		public string BranchName
		{
			// Name of the making branch (OperBranchId), not of the dispensing branch.
			get;
			set;
		}

		/// <summary>
		/// 发放人
		/// </summary>
		[Desc("发放人")]
		public string DispenseOper
		{
			get;
			set;
		}
		/// <summary>
		/// 发放人名称
		/// </summary>
		[Desc("发放人")]
		[Derive("c.Name")]
		public string DispenseOperName
		{
			get;
			set;
		}

		/// <summary>
		/// 发放日期
		/// </summary>
		[Desc("发放日期")]
		public DateTime DispenseDate
		{
			get;
			set;
		}

		/// <summary>
		/// 发放机构
		/// </summary>
		[Desc("发放机构")]
		public string DispenseBranchId
		{
			get;
			set;
		}

		/// <summary>
		/// 发放机构名称
		/// </summary>
		[Desc("发放机构")]
		[Derive("e.Name")]
		public string DispenseBranchName
		{
			get;
			set;
		}
	}
}
