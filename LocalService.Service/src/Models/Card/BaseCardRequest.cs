namespace LocalService.Service.Models.Card
{
    /// <summary>
    /// 基础卡请求类
    /// </summary>
    public class BaseCardRequest
    {
        /// <summary>
        /// 设备种类。1、4=>MT读卡器；2=>MH读卡器；3=>MH RDEB读卡器；5=>易联280型卡片机；6=>RF_U010读卡器；7=>HCE300读卡器
        /// </summary>
        public string DeviceType { get; set; }

        /// <summary>
        /// 设备是否蜂鸣。false=>不蜂鸣；true=>蜂鸣。
        /// </summary>
        public bool IsBeep { get; set; }
        /// <summary>
        /// IC卡密码
        /// </summary>
        public string CardPassword { get; set; }
        /// <summary>
        /// 设备端口
        /// </summary>
        public string Port { get; set; }
        /// <summary>
        /// IC卡区域
        /// </summary>
        public int CardArea { get; set; }
            }
}
