/*
 * Maps a combine/split header row of ItemCombine for one parent item, with its component lines
 * held as ItemCombineEntry children linked through CombineId. The Join attributes attach two
 * tables. The parent Item, as alias b, fills ZName, Barcode and three prices. The CombineSplitFlag
 * dictionary, as alias e, fills the type name.
 */
using System;
using System.Collections.Generic;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 组合商品实体
    /// </summary>
    [Desc("组合商品")]
    [Table("ItemCombine")]
    [Join("Item", "b", "b.Id=a.ParentItemId ")]
    [Join("Dict:CombineSplitFlag", "e", "e.Id=a.CombineSplitFlag")]
    public class ItemCombine : Entity
    {
        /// <summary>
        /// 组合拆分编码
        /// </summary>
        [PK]
        [Desc("组合拆分编码")]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// 组合拆分名称
        /// </summary>
        [Desc("组合拆分名称")]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 类型编码
        /// </summary>
        [Desc("类型")]
        public string CombineSplitFlag
        {
            // Code that is looked up in the CombineSplitFlag dictionary through alias e.
            get;
            set;
        }

        /// <summary>
        /// 类型名称
        /// </summary>
        [Desc("类型")]
        [Derive("e.name")]
        public string CombineSplitFlagName
        {
            // Read from e.name, the dictionary entry whose Id equals CombineSplitFlag.
            get;
            set;
        }

        /// <summary>
        /// 建档日期
        /// </summary>
        [Desc("建档日期")]
        public DateTime OperDate
        {
            get;
            set;
        }

        /// <summary>
        /// 修改日期
        /// </summary>
        [Desc("修改日期")]
        public DateTime ModifyDate
        {
            get;
            set;
        }

        /// <summary>
        /// 父商品编码
        /// </summary>
        [Desc("父商品编码")]
        public string ParentItemId
        {
            // Key into Item for alias b. ZName here is the plain b.Name, not the bracketed
            // '[id]name' label used in ItemCombSetting and ItemCombineEntry.
            get;
            set;
        }

        /// <summary>
        /// 父商品名称
        /// </summary>
        [Desc("父商品名称")]
        [Derive("b.Name")]
        public string ZName
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo
        {
            get;
            set;
        }

        /// <summary>
        /// 父商品国际条码
        /// </summary>
        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode
        {
            get;
            set;
        }

        /// <summary>
        /// 父商品父商品进货价
        /// </summary>
        [Desc("进货价")]
        [Derive("b.PurchasePrice")]
        public double PurchasePrice
        {
            // The parent's own list price from b; nothing here adds up the component lines.
            get;
            set;
        }

        /// <summary>
        /// 父商品批发价
        /// </summary>
        [Desc("批发价")]
        [Derive("b.SalesPrice")]
        public double SalesPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Derive("b.RetailPrice")]
        public double RetailPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 组合商品子表
        /// </summary>
        [OneToMany("CombineId")]
        public List<ItemCombineEntry> Details
        {
            // The getter reads the list and the setter stores it, both under the base class key
            // "Details". The OneToMany attribute names CombineId as the children's link column.
            get { return this.GetChildren<ItemCombineEntry>("Details"); }
            set { this.SetChildren("Details", value); }
        }
    }
}
