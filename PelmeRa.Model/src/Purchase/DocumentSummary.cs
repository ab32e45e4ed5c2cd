/*
 * Reads the DocumentSummary dictionary as code and name options, sorted by a.Id.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Purchase
{
    /// <summary>
    /// OptionId and OptionName are mapped onto the dictionary's Id and Name columns through Derive,
    /// and OptionName is the one marked Title.
    /// </summary>
    [Desc("单据摘要")]
    [Table("Dict:DocumentSummary")]
    [OrderBy(" a.Id ")]
    public class DocumentSummary : Entity
    {
        #region 公共属性
        /// <summary>
        /// 编码
        /// </summary>
        [PK]
        [Desc("编码")]
        [Derive("a.Id")]
        public string OptionId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Title]
        [Desc("名称")]
        [Derive("a.Name")]
        public string OptionName { get; set; }
        #endregion
    }
}
