using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 设置类别实体
    /// </summary>
    [Desc("设置项类别表")]
    [Table("SysSettingCls")]
    public class SysSettingCls : Entity
    {
        /// <summary>
        /// Id
        /// </summary>
        [Desc("Id"), PK()]
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Desc("名称"), Title()]
        public string Name { get; set; }

        /// <summary>
        /// 设置项Id
        /// </summary>
        [Desc("设置项Id")]
        public string FuncId { get; set; }

        /// <summary>
        /// 设置项Url
        /// </summary>
        [Desc("地址")]
        public string FuncUrl { get; set; }
        
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
