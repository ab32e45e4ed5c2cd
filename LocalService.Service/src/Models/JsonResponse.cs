namespace LocalService.Service.Models
{
    /// <summary>
    /// 用来描述用中调用程序的响应信息
    /// </summary>
    public class JsonResponse
    {
        /// <summary>
        /// 方法是否成功执行
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// 成功执行时返回的数据
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// 执行过程中的消息
        /// </summary>
        public string Message { get; set; }
    }
}
