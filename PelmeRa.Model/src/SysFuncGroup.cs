using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 系统功能组
    /// </summary>
    [Table("SysFuncGroup"), Desc("系统功能组")]
    public class SysFuncGroup : Entity
    {
        /// <summary>
        /// Id
        /// </summary>
        [PK()]
        [Desc("Id")]
        public string Id { get; set; }

        /// <summary>
        /// 模块编码
        /// </summary>
        [Desc("模块编码")]
        public string ModuleId { get; set; }

        /// <summary>
        /// 功能组名称
        /// </summary>
        [Desc("功能组名称")]
        public string Name { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
