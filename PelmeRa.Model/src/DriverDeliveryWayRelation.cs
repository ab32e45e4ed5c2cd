using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// DriverDeliveryWayRelation实体
    /// </summary>
    [Desc("司机路线设置")]
    [Table("DriverDeliveryWayRelation")]
    [Join("Operator", "b", "b.Id=a.Driver")]
    [Join("DeliveryWay", "c", "c.Id=a.DeliveryWayId")]
    public class DriverDeliveryWayRelation: Entity
    {

        #region 实体属性
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// 司机编码
        /// </summary>
        [Desc("司机编码")]
        public string Driver { get; set; }
        /// <summary>
        /// 司机姓名
        /// </summary>
        [Desc("司机姓名")]
        [Derive("b.Name")]
        public string DriverName { get; set; }

        /// <summary>
        ///  送货路线
        /// </summary>
        [Desc("路线编码")]
        public string DeliveryWayId { get; set; }

        /// <summary>
        ///  送货路线名称
        /// </summary>
        [Desc("路线名称")]
        [Derive("c.Name")]
        public string DeliveryWayName { get; set; }
        #endregion
    }
}
