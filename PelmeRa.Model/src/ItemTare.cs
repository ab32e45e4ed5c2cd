using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 商品皮重实体
    /// </summary>
    [Desc("商品图片表")]
    [Table("ItemTare")]
    [OrderBy(" a.FlowId desc ")]
    public class ItemTare : Entity
    {
        #region 实体属性

        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// Code of the goods this tare weight belongs to; it carries no Desc attribute.
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Desc("名称")]
        public string Name { get; set; }
        /// <summary>
        /// 重量
        /// </summary>
        [Desc("重量")]
        public string Weight { get; set; }
        #endregion
    }
    /// <summary>
    /// Maps a sheet to a role; SheetId is the key, so each sheet holds at most one RoleId here, and
    /// no Table attribute is given.
    /// </summary>
    public class SheetRoleGrant : Entity
    {
        #region 实体属性

        /// <summary>
        /// 单据编码
        /// </summary>
        [PK]
        [Desc("单据编码")]
        public string SheetId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string SheetType { get; set; }


        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string RoleId { get; set; }
        #endregion
    }
    /// <summary>
    /// Maps a sheet to a member class; FlowId is the key, so one sheet can have many VipClsId rows.
    /// </summary>
    public class SheetVipClsGrant : Entity
    {
        #region 实体属性

        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        [Desc("单据编码")]
        public string SheetId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string SheetType { get; set; }

        /// <summary>
        /// 会员类型
        /// </summary>
        [Desc("会员编码")]
        public string VipClsId { get; set; }

        #endregion
    }
}
