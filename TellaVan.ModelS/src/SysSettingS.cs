namespace TellaVan.ModelS
{
    /// <summary>
    /// 系统设置模型
    /// </summary>
    public class SysSettingS : EntityS
    {
        /// <summary>
        /// 设置项编码
        /// </summary>
        public string ID;
        /// <summary>
        /// 设置名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 值
        /// </summary>
        public string Value;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark;
    }
}
