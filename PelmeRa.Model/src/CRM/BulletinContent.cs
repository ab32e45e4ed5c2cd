using System;
using LanteTec.Model;

namespace PelmeRa.Model.CRM
{
	/// <summary>
	/// 公告信息
	/// </summary>
	[Table("BulletinContent")]
	[Desc("公告信息")]
	[JoinTables(@"
    left join BulletinType b on b.Id=a.Type 
    left join Dict:BranchFlag e on e.Id = a.BranchFlag 
    left join Operator d on d.Id = a.Oper ")]
	[OrderBy(" a.OperDate desc ")]
	public class BulletinContent: Entity 
	{
		/// <summary>
		/// 流水号
		/// </summary>		
		[PK]
		public double FlowId { get; set; }
		/// <summary>
		/// 公告类别
		/// </summary>		
        [Desc("公告类别")]
		public string Type { get; set; }

        /// <summary>
        /// 机构范围状态
        /// </summary>
        [Desc("机构范围状态")]
        public string BranchFlag { get; set; }

		/// <summary>
		/// 机构范围状态
		/// </summary>		
        [Desc("机构范围状态")]
        [Derive("e.Name")]
		public string BranchFlagName { get; set; }

		/// <summary>
		/// 公告类别
		/// </summary>		
        [Derive("b.Name")]
        [Desc("公告类别")]
		public string TypeName { get; set; }
		/// <summary>
		/// 机构
		/// </summary>		
        [Desc("机构")]
		public string BranchId { get; set; }

		/// <summary>
		/// 机构名称
		/// </summary>		
        [Calc()]
        [Desc("机构名称")]
		public string BranchName { get; set; }
		/// <summary>
		/// 公告标题
		/// </summary>		
        [Desc("公告标题")]
		public string Ttitle { get; set; }
		/// <summary>
		/// 公告内容
		/// </summary>		
        [Desc("公告内容")]
        public string Content { get; set; }
		/// <summary>
		/// 作者
		/// </summary>		
        [Desc("作者")]
		public string Oper { get; set; }
		/// <summary>
		/// 制单人
		/// </summary>		
        [Desc("制单人")]
        [Derive("d.Name")]
		public string OperName { get; set; }
		/// <summary>
		/// 日期
		/// </summary>		
        [Desc("日期")]
		public DateTime OperDate { get; set; }
		/// <summary>
		/// 点击数
		/// </summary>		
        [Desc("点击数")]
		public int ClickTimes { get; set; }
	 
		/// <summary>
		/// 过期时间
		/// </summary>		
        [Desc("过期时间")]
		public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// 链接地址
        /// </summary>
        public string LinkUrl { get; set; }

		 


		/// <summary>
		/// 首页显示标志
		/// </summary>		
        [Desc("首页显示标志")]
        [CharBool()]
		public bool ShowFlag { get; set; }
		 

	}
}
