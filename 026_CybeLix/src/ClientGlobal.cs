namespace CybeLix
{
    public class ClientGlobal
    {
        /// <summary>
        /// 接口基地址
        /// </summary>
        public static string BaseAddress { get; set; }
    }
}
