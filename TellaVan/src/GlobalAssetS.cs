namespace TellaVan
{
    /// <summary>
    /// 常量设定，定义了一些常用常量
    /// </summary>
    public class GlobalAssetS
    {
        #region 加密 常量
        /// <summary>
        /// Key passed to DecryUtil.EncryPBString when ObjToJsonStream encrypts; as a const it is
        /// copied into calling assemblies, so changing it needs them rebuilt.
        /// </summary>
        public const string EncryptKey = "<encrypt-key>";
        #endregion

        /// <summary>
        ///AppSetting 常量
        /// </summary>
        public class ConfigKey
        {
            public const string AccessoryPath = "AccessoryPath"; //附件上传路径
        }
    }

}
