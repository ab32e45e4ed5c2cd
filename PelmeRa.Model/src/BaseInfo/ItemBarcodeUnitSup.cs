using System;
using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
    /// <summary>
    /// 多供应商一品多包装
    /// </summary>
    [Desc("多供应商一品多包装")]
    [Table("ItemBarcodeUnitSup")]
    [JoinTables(" left join ItemBarcodeUnit b on b.ItemId = a.ItemId and a.Barcode=b.Barcode" +
                "\r\n                   left join Supplier d on d.Id = a.SupplierId" +
                "\r\n                   --left join Item e on a.ItemId=e.Id" +
                "\r\n                   --left join ItemSup g on e.Id=g.ItemId and d.Id=g.SupplierId" +
                "\r\n                  ")]
    public class ItemBarcodeUnitSup : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        [Derive("d.Name")]
        [Desc("供应商名称")]
        public string SupplierName { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Derive("b.BarcodeName")]
        [Desc("商品名称")]
        public string ItemName { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 进货价
        /// </summary>
        [Desc("进货价")]
        public double PurchasePrice { get; set; }

        /// <summary>
        /// 主供应商标志
        /// </summary>
        [CharBool]
        [Desc("主供应商标志")]
        public bool MasterFlag { get; set; }

        /// <summary>
        /// 主供应商标志
        /// </summary>
        [Derive("(case isnull(MasterFlag,'0') " +
                "\r\n                  when '0' then '否'" +
                "\r\n                  when '1' then '是'" +
                "\r\n                  end)")]
        [Desc("主供应商标志")]
        public string MasterFlagName { get; set; }

        /// <summary>
        /// 最新进价
        /// </summary>
        [Desc("最新进价")]
        public double LastPurchasePrice { get; set; }

        /// <summary>
        /// 最新进价日期
        /// </summary>
        [Desc("最新进价日期")]
        public DateTime LastPurchaseDate { get; set; }
    }
}
