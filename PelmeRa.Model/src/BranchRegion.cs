using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 机构区域
    /// </summary>
    [Desc("机构区域")]
    [Table("BranchRegion")]
    [JoinTables(" left join BranchRegion b on b.Id=a.ParentId")]
    public class BranchRegion : Entity
    {
        /// <summary>
        /// 编码
        /// </summary>
        [PK]
        [Desc("区域编码")]
        public string Id { get; set; }
        /// <summary>
        /// 上级编码
        /// </summary>
        [Desc("上级区域编码")]
        public string ParentId { get; set; }
        /// <summary>
        /// 上级名称
        /// </summary>
        [Desc("上级区域")]
        [Derive("b.Name")]
        public string PName { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [Title]
        [Desc("区域名称")]
        public string Name { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
