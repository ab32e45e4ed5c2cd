namespace PelmeRa.Web.Controllers
{
    /// <summary>
    /// 枚举接口参数
    /// </summary>
    public struct GroupInfo
    {
        public string Name;
        public int Len;
        public System.Type DataType;
        public int FieldIndex;
    }

    /// <summary>
    /// Custom is 0, so a default PrintMode is Custom, not Scale.
    /// </summary>
    public enum PrintMode
    {
        /// <summary>
        /// 调整开页行数
        /// </summary>
        Scale = 1,
        /// <summary>
        /// 调整当前位置行数
        /// </summary>
        Custom = 0
    }
}
