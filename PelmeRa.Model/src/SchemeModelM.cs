using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 提成方案模式模型
    /// </summary>
    [Desc("提成模式")]
    [Table("SchemeModel")]
    public class SchemeModelM : Entity
    {
        /// <summary>
        /// 模式编码
        /// </summary>
        [PK]
        [Desc("模式编码")]
        public string Id { get; set; }
        /// <summary>
        /// 方案编码
        /// </summary>
        [Desc("方案编码")]
        public string SchemeId { get; set; }
        /// <summary>
        /// 提成方式ID
        /// </summary>
        [Desc("方案模式")]
        public string SchemeModel { get; set; }
    }
}
