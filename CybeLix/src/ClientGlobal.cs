namespace CybeLix
{
    public class ClientGlobal
    {
        /// <summary>
        /// 接口基地址
        /// </summary>
        public static string BaseAddress { get; set; }

        /// <summary>
        /// 签名前缀: text signed ahead of the query pairs. Unset, the sign covers the query alone,
        /// which is what the server's sign check rebuilds.
        /// </summary>
        public static string SecretKey { get; set; }
    }
}
