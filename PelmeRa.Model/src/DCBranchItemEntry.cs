using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 多配送中心机构关系子表实体
    /// </summary>
    [Desc("多配送中心机构关系")]
    [Table("DCBranchItemEntry")]
    [JoinTables(@" left join Item b on b.Id=a.ItemId 
                   left join DCBranchRelation e on e.UniquenessStr = a.UniquenessStr
                   left join Unit c on c.Id = b.UnitId 
                   left join ItemCls ic on b.ItemClsId=ic.Id 
                   left join ItemBrand ib on b.ItemBrandId=ib.Id")]
    public class DCBranchItemEntry : Entity
    {
        #region 实体属性
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId {  get; set; }

        /// <summary>
        /// 配送中心编号
        /// </summary>
        [Desc("配送中心编号")]
        public string DCBranchId { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Derive("b.Name")]
        [Desc("商品名称")]
        public string ItemName { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("商品条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        /// <summary>
        /// 类别 
        /// </summary>
        [Desc("类别")]
        [Derive("ic.Name")]
        public string ItemClsName { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        [Desc("品牌")]
        [Derive("ib.Name")]
        public string ItemBrandName { get; set; }

        /// <summary>
        /// 外键
        /// </summary>
        [Desc("外键")]
        public string UniquenessStr { get; set; }

        #endregion
    }
}
