using System.Data.Common;
using System.Data.SqlClient;

using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model
{
	/// <summary>
	/// 品牌提成设置类
	/// </summary>
	[Desc("品牌提成设置")]
	[Table("ItemBrandCommission" )]
	[JoinTables(
		@" left join ItemBrand b on b.Id = a.ItemBrandId")]
	public class ItemBrandCommission : Entity
	{
		/// <summary>
		/// 流水号
		/// </summary>
		[PK()]
		[Desc("流水号")]
		public double FlowId
		{
			get;
			set;
		}

		/// <summary>
		/// 商品品牌编码
		/// </summary>
		[Desc("商品品牌编码")]
		public string ItemBrandId
		{
			get;
			set;
		}

		/// <summary>
		/// 商品品牌名称
		/// </summary>
		[Desc("名称")]
		[Derive("b.Name")]
		public string ItemBrandName
		{
			// Brand name is joined from ItemBrand. It is null if the brand row no longer exists.
			get;
			set;
		}


		/// <summary>
		/// 提成比例
		/// </summary>
		[Desc("提成比例")]
		public double CommissionRate
		{
			// Rate kept per brand row. FlowId is the key, so the same brand may appear more than
			// once.
			get;
			set;
		}

	}
}
