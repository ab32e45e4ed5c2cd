/*
 * Plain entity row for one goods line, keyed by item code and carrying name, barcode, quantity,
 * retail price and subtotal; it declares no table or join attributes.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.Retail
{
    public class ExchangeItem : Entity
    {
        [PK]
        [Desc("商品编码")]
        public String Id { get; set; }

        [Desc("商品名称")]
        public String Name { get; set; }

        [Desc("国际条码")]
        public String Barcode { get; set; }

        [Desc("数量")]
        public Double Number { get; set; }

        [Desc("售价")]
        public Double RetailPrice { get; set; }

        [Desc("小计")]
        public Double SubTotal { get; set; }
    }
}
