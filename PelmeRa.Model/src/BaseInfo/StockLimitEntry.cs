/*
 * Maps one item line of a stock limit sheet: the maximum and minimum stock quantity and a daily
 * average sales figure DMS for one item. The name, barcode, size, unit and purchase unit details
 * are read from the item's Item row.
 */
using System;

namespace PelmeRa.Model.BaseInfo
{
    using Model = LanteTec.Model;

    [Model.Table("StockLimitEntry")]

    [Model.JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId
                   left join ItemCls d on d.Id = b.ItemClsId
                   left join Unit e on e.Id=b.PurchaseUnit ")]
    public class StockLimitEntry : Model.Entity
    {
        [Model.PK]
        [Model.Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// SheetId ties the line to its sheet, and StockLimitM.Details gathers lines by this
        /// column.
        /// </summary>
        [Model.Desc("单据编号")]
        public string SheetId { get; set; }

        [Model.Desc("商品编码")]
        public String ItemId { get; set; }

        [Model.Desc("商品名称")]
        [Model.Derive("b.Name")]
        public String ItemName { get; set; }

        [Model.Desc("国际条码")]
        [Model.Derive("b.Barcode")]
        public string Barcode { get; set; }


        /// <summary>
        /// The unit comes through the item's UnitId via c, and the purchase unit name through
        /// b.PurchaseUnit via e, so both follow the Item row rather than this line.
        /// </summary>
        [Model.Derive("c.Id")]
        public String UnitId { get; set; }
        [Model.Desc("单位")]
        [Model.Derive("c.Name")]
        public String UnitName { get; set; }


        [Model.Desc("规格")]
        [Model.Derive("b.Size")]
        public string Size { get; set; }


        [Model.Desc("最大库存")]
        public double MaxQty { get; set; }

        [Model.Desc("最小库存")]
        public double MinQty { get; set; }

        [Model.Desc("采购规格")]
        [Model.Derive("b.PurchaseUnitFactor")]
        public double PurchaseUnitFactor { get; set; }

        [Model.Desc("采购单位")]
        [Model.Derive("e.Name")]
        public String PurchaseUnitName { get; set; }


        [Model.Desc("日均销量")]
        public double DMS { get; set; }




    }
}
