using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// The summary comment sits after the attributes, so the compiler does not attach it to the
    /// class as XML documentation.
    /// </summary>
    [Desc("会员标签表")]
    [Table("VipLabel")]
    [OrderBy(" a.Id ")]
    /// <summary>
    /// 会员标签表
    /// </summary>
    public class VipLabel : Entity
    {
        /// <summary>
        /// 编码
        /// </summary>
        [PK]
        [Desc("编码")]
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Desc("名称")]
        public string Name { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
     
    }
}
