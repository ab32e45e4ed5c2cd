using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 经营范围明细
    /// </summary>
    [Desc("门店经营范围子表")]
    [Table("BranchManageScopeEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId
                   left join ItemCls d on d.Id = b.ItemClsId
                   left join ItemBrand e on e.Id = b.ItemBrandId ")]
    public class BranchManageScopeEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 经营范围编码
        /// </summary>
        [Desc("经营范围编码")]
        public string ScopeId { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Precision(4)]
        [Derive("b.RetailPrice")]
        public string RetailPrice { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("b.UnitId")]
        public string UnitId { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        /// <summary>
        /// 分类
        /// </summary>
        [Desc("类别")]
        [Derive("d.Id")]
        public string ItemClsId { get; set; }

        /// <summary>
        /// 商品类型名称
        /// </summary>
        [Desc("类别")]
        [Derive("d.Name")]
        public string ItemClsName { get; set; }

        /// <summary>
        /// 商品品牌
        /// </summary>
        [Desc("品牌")]
        [Derive("e.Id")]
        public string ItemBrandId { get; set; }

        /// <summary>
        /// 商品品牌名称
        /// </summary>
        [Desc("品牌")]
        [Derive("e.Name")]
        public string ItemBrandName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }
    }
}
