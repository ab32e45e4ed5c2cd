using LanteTec.Model;

namespace PelmeRa.Model.LocalAuth
{
    /// <summary>
    /// 本地软件授权实体类
    /// </summary>
    [Desc("本地授权记录表")]
    [Table("SysLocalSoftAuth")]
    public class SysLocalSoftAuth : Entity
    {
        /// <summary>
        /// 授权名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 授权简名
        /// </summary>
        public string ShortName { get; set; }
        
        /// <summary>
        /// 授权值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 加密密钥
        /// </summary>
        public string EncryKey { get; set; }

        /// <summary>
        /// 加密索引 
        /// </summary>
        public string EncryIndex { get; set; }


    }
}
