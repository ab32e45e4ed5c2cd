using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
	/// <summary>
	/// 周边机构配置
	/// </summary>   
	[Desc("周边机构设置表")]
    [Table("AroundBranchSetting")]    
	[Join("Branch","b","b.Id = a.BranchId")]
    [Join("Branch", "c", "c.Id = a.AroundBranchId")]
	public class AroundBranchSetting : Entity
	{
        /// <summary>
        /// 主键
        /// </summary>
        [PK]
        public double FlowId { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]		
		public string BranchId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("属性")]
        [Derive("b.Name")]		
		public string BranchName { get; set; }

        /// <summary>
        /// 机构
        /// </summary>
        [Desc("机构")]
        [Derive("'['+rtrim(a.BranchId)+']'+rtrim(b.Name)")]
        public string Branch { get; set; }

        /// <summary>
        /// 周边机构编码
        /// </summary>
        [Desc("周边机构编码")]		
		public string AroundBranchId { get; set; }

        /// <summary>
        /// 周边机构名称
        /// </summary>
        [Desc("属性")]
        [Derive("c.Name")]		
		public string AroundBranchName { get; set; }
	}
}
