using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 顾客档案
    /// </summary>
    [Desc("顾客信息")]
    [Table("RetailCustomer")]
    [OrderBy(" a.SheetId desc ")]
    public class RetailCustomer : Entity
    {
       /// <summary>
        /// 顾客编码
        /// </summary>
        [PK]
        [Desc("顾客编码")]
        public int Id { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        public string SheetId { get; set; }
        /// <summary>
        /// 收货人
        /// </summary>
        [Desc("收货人")]
        public string Consignee { get; set; }
        /// <summary>
        /// 收货人联系电话
        /// </summary>
        [Desc("收货人联系电话")]
        public string ConMobile { get; set; }
        /// <summary>
        /// 收货地址
        /// </summary>
        [Desc("收货地址")]
        public string ConAddr { get; set; }
        /// <summary>
        /// 提货人
        /// </summary>
        [Desc("提货人")]
        public string Taker { get; set; }
        /// <summary>
        /// 提货人联系号码
        /// </summary>
        [Desc("提货人联系号码")]
        public string TakerMobile { get; set; }

        /// <summary>
        /// 预约送货时间
        /// </summary>
        [Desc("预约送货时间")]
        public string SendDate { get; set; }
        /// <summary>
        /// 预约提货时间
        /// </summary>
        [Desc("预约提货时间")]
        public string TakeDate { get; set; }
        /// <summary>
        /// 收货备注
        /// </summary>
        [Desc("收货备注")]
        public string ConMemo { get; set; }
        /// <summary>
        /// 提货备注
        /// </summary>
        [Desc("提货备注")]
        public string TakeMemo { get; set; }
    }
}
