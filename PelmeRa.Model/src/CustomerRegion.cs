using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 客户区域
    /// </summary>
    [Table("CustomerRegion")]
    [Desc("客户区域")]
    [JoinTables(" left join CustomerRegion b on b.Id=a.ParentId")]
    public class CustomerRegion : Entity
    {
        /// <summary>
        /// 区域编码
        /// </summary>
        [PK,Desc("区域编码")]
        public string Id { get; set; }

        /// <summary>
        /// 上级区域编码
        /// </summary>
        [Desc("上级区域编码")]
        public string ParentId { get; set; }
        /// <summary>
        /// 上级区域
        /// </summary>
        [Desc("上级区域")]
        [Derive("b.Name")]
        public string PName { get; set; }

        /// <summary>
        /// 区域名称
        /// </summary>
        [Title,Desc("区域名称")]
        public string Name { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
