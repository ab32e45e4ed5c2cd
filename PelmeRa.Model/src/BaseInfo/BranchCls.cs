using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
	/// <summary>
	/// 机构类别管理
	/// </summary>   
	[Desc("机构类别")]
    [Table("BranchCls")]
    public class BranchCls : Entity
	{
        /// <summary>
        /// 类别编码
        /// </summary>
        [PK]
        [Desc("类别编码")]		
		public string Id { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        [Desc("类别名称")]		
		public string Name { get; set; }

        /// <summary>
        /// 备注 
        /// </summary>
        [Desc("备注")]		
		public string Memo { get; set; }
	}
}
