/*
 * Maps ComboItem rows, one per combo item keyed by ItemId, and joins Item as b so ItemName and
 * RetailPrice come from that item's own record. The Details property links the combo to its
 * ComboItemEntry rows through ComboItemId.
 */
using System.Collections.Generic;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 套餐设置主表实体
    /// </summary>
    [Desc("套餐主商品")]
    [Table("ComboItem")]
    [JoinTables(" left join Item b on b.Id = a.ItemId")]
    public class ComboItem : Entity
    {
        #region 实体属性
        /// <summary>
        /// 套餐商品编码
        /// </summary>
        [PK]
        [Desc("套餐主商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 套餐商品名称
        /// </summary>
        [Desc("套餐主商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Precision(4)]
        [Derive("b.RetailPrice")]
        public double RetailPrice { get; set; }

        /// <summary>
        /// 子商品集合
        /// </summary>
        [OneToMany("ComboItemId")]
        public List<ComboItemEntry> Details
        {
            // Read-only: there is no setter, so callers cannot replace the child list through this
            // property.
            get
            {
                // The key "Details" matches the property name.
                return GetChildren<ComboItemEntry>("Details");
            }
        }
        #endregion
    }
}
