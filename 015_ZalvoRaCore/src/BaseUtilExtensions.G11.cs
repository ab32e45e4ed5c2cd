namespace ZalvoRa.Core
{
    public static partial class BaseUtilExtensions
    {
        /// <summary>StrUtil.EncodeParams in the extension form the pickers call (p.EncodeParams()).</summary>
        public static string EncodeParams(this object paramObject) { return StrUtil.EncodeParams(paramObject); }
    }
}
