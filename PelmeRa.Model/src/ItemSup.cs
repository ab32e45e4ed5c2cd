/*
 * Maps one supplier-for-item row of the ItemSup table, keyed by FlowId. The supplier name comes
 * from a join on Supplier d, and the item name and barcode from a join on Item b. One item may
 * have several such rows, with MasterFlag marking the main supplier.
 */
using System;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 多供应商
    /// </summary>
    [Desc("多供应商"), Table("ItemSup"),
    JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Supplier d on d.Id = a.SupplierId
                  ")]
    public class ItemSup : Entity
    {
        [PK, Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("供应商编码")]
        public string SupplierId { get; set; }

        [Desc("供应商名称"), Derive("d.Name")]
        public string SupplierName { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        [Desc("商品名称"), Derive("b.Name")]
        public string ItemName { get; set; }

        [Desc("国际条码"), Derive("b.Barcode")]
        public string Barcode { get; set; }

        [Desc("进货价")]
        public double PurchasePrice { get; set; }

        [CharBool, Desc("主供应商标志")]
        public bool MasterFlag { get; set; }

        /// <summary>
        /// A null MasterFlag is read as '0' and shows 否, '1' shows 是, and any other stored value
        /// yields null.
        /// </summary>
        [Desc("主供应商标志"),
        Derive(@"(case isnull(a.MasterFlag,'0') 
                  when '0' then '否'
                  when '1' then '是'
                  end)")]
        public string MasterFlagName { get; set; }

        [Desc("最新进价")]
        public double LastPurchasePrice { get; set; }

        [Desc("最新进价日期")]
        public DateTime LastPurchaseDate { get; set; }
    }
}
