/*
 * Maps a supply qualification change sheet and its item lines. SupplyAdjust rows load newest
 * first, with supplier, adjustment type and operator names taken from joins. Details links
 * SupplyAdjustEntry rows by SheetId, and they come back in Sequence order. Each line stores old,
 * new and difference prices and takes barcode, name, selling way, unit and size from the item.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Purchase
{
    [Desc("供货资格变更单"),
    Table("SupplyAdjust"),
    JoinTables(@" left join Supplier b on a.SupplierId = b.Id 
                   left join Dict:SupplyAdjustType c on a.AdjustType = c.Id 
                   left join Operator d on a.OperId = d.Id
                   left join Operator e on a.ApproveOper = e.Id"),
    OrderBy(" a.OperDate desc ")]
    public class SupplyAdjust : Entity
    {
        [PK]
        public string Id { get; set; }

        public string Type { get; set; }

        public string AdjustType { get; set; }

        [Derive("c.Name")]
        public string AdjustTypeName { get; set; }

        public string SupplierId { get; set; }

        [Derive("b.Name")]
        public string SupplierName { get; set; }

        public string OperId { get; set; }

        [Derive("d.Name")]
        public string OperName { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        public DateTime OperDate { get; set; }

        public string ApproveOper { get; set; }

        [Derive("e.Name")]
        public string ApproveOperName { get; set; }

        public DateTime ApproveDate { get; set; }

        [CharBool]
        public bool ApproveFlag { get; set; }

        public string StageId { get; set; }

        public string Memo { get; set; }

        public int PrintCount { get; set; }

        /// <summary>
        /// Read from the supplier row through join b when the sheet is queried, not saved with the
        /// sheet.
        /// </summary>
        [Desc("经营方式"), Derive("b.SellWay")]
        public string SellWay { get; set; }

        [OneToMany("SheetId")]
        public List<SupplyAdjustEntry> Details { get { return GetChildren<SupplyAdjustEntry>("Details"); } set { SetChildren("Details", value); } }
    }

    [Table("SupplyAdjustEntry"),
    JoinTables(@" left join Item b on a.ItemId = b.Id
                   left join Unit c on b.UnitId = c.Id "),
    OrderBy(" a.Sequence ")]
    public class SupplyAdjustEntry : Entity
    {
        [PK]
        public int FlowId { get; set; }

        public string SheetId { get; set; }

        public int Sequence { get; set; }

        public string ItemId { get; set; }

        /// <summary>
        /// The item's barcode from the Item row, not stored on the line.
        /// </summary>
        [Derive("b.Barcode")]
        public string Barcode { get; set; }

        [Derive("b.Name")]
        public string ItemName { get; set; }

        [Derive("b.SellWay")]
        public string SellWay { get; set; }


        [Derive("c.Name")]
        public string UnitName { get; set; }

        [Derive("b.Size")]
        public string ItemSize { get; set; }

        public double OldPrice { get; set; }

        public double NewPrice { get; set; }

        /// <summary>
        /// Stored as given; nothing here computes it from OldPrice and NewPrice.
        /// </summary>
        public double DiffPrice { get; set; }

        public string MasterFlag { get; set; }

        /// <summary>
        /// Computed in code rather than SQL. A MasterFlag of "1" gives yes (是), and any other
        /// value, null included, gives no (否).
        /// </summary>
        [Calc]
        public string MasterFlagName
        {
            get
            {
                return this.MasterFlag=="1"?"是":"否" ;
            }
        }

        public string Memo { get; set; }
    }
}
