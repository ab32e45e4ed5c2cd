namespace JalnoVo
{
    /// <summary>
    /// Customer display settings; CusDisConType picks serial ("1") or network ("2").
    /// </summary>
    public class QuanerelCustomerDisplayInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 客显机编号
        /// </summary>
        public string CusDisNo { get; set; }

        /// <summary>
        /// 客显机名称
        /// </summary>
        public string CusDisName { get; set; }

        /// <summary>
        /// 客显机连接类型
        /// 1：串口，
        /// 2：网络
        /// </summary>
        public string CusDisConType { get; set; }

        /// <summary>
        /// 客显方式类型
        /// </summary>
        public string CusDisDllName { get; set; }

        /// <summary>
        /// 端口名称，com1
        /// </summary>
        public string CusDisPortName { get; set; }

        /// <summary>
        /// 波特率
        /// 9600
        /// </summary>
        public int? CusDisBaudRate { get; set; }

        /// <summary>
        /// 停止位
        /// </summary>
        public string CusDisStopBits { get; set; }

        /// <summary>
        /// 数据位
        /// </summary>
        public int? CusDisDataBits { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string CusDisDetails { get; set; }

        /// <summary>
        /// 状态
        /// T：是
        /// F： 否
        /// </summary>
        public string IsActive { get; set; }
    }
}
