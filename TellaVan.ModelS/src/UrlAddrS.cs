namespace TellaVan.ModelS
{
    /// <summary>
    /// 备用URL地址
    /// </summary>
    public class UrlAddrS
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 链接简称
        /// </summary>
        public string ShortName;
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable;
        /// <summary>
        /// 地址链接
        /// </summary>

        public string Addr;
        /// <summary>
        /// 优先顺序
        /// </summary>
        public int Priority;
    }
}
