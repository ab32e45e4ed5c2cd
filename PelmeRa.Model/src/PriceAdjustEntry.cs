/*
 * Maps one line of a price-adjustment sheet onto the PriceAdjustEntry table, aliased a, holding
 * paired old and new prices for each price kind. Columns marked Derive are not stored on the row;
 * they come from left-joined item, unit, barcode-unit and header tables. The new prices are
 * nullable, so a line can change some price kinds and leave the rest unset. RetailPriceRate is
 * computed in code from the stored prices and the header's PriceFlag.
 */
using System;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// The barcode-unit row e must match both ItemId and Barcode, so e and its unit f are null when
    /// the line's barcode is not a registered unit barcode. The header g is found through SheetId.
    /// </summary>
    [Desc("调价单子表表")]
    [Table("PriceAdjustEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode 
                   left join Unit f on f.Id = e.UnitId
                   left join PriceAdjust g on g.Id = a.SheetId")]
    public class PriceAdjustEntry : Entity
    {
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        
        [Desc("单据编号")]
        public string SheetId { get; set; }

        public Int32 Sequence { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// The name falls back in three steps: with no barcode name (null), the item name; with a
        /// blank barcode name, the item name plus its base unit, e.g. "Milk" and "Box" give
        /// "Milk(Box)"; otherwise the barcode's own name.
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					    else case when rtrim(e.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else e.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }

        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// Taken from the item's base unit regardless of any barcode-unit match, while UnitName
        /// below may come from the barcode's unit f.
        /// </summary>
        [Desc("单位"), Derive("b.UnitId")]
        public string UnitId { get; set; }

        /// <summary>
        /// Uses the same null test as ItemName: the base unit name when there is no barcode name,
        /// otherwise the name of the barcode's unit.
        /// </summary>
        [Desc("单位"), Derive(@"case when rtrim(e.BarcodeName) is null then c.Name
							    else f.Name 
				    end")]
        public string UnitName { get; set; }

        [Desc("规格"), Derive("b.Size")]
        public string Size { get; set; }

        [Desc("库存数量")]
        public double ActualQty { get; set; }

        /// <summary>
        /// Reads the stored OldPurchasePrice column under a second name, so both properties hold
        /// the same value.
        /// </summary>
        [Desc("进货价"), Derive("a.OldPurchasePrice")]
        public double ItemPurchasePrice { get; set; }

        [Desc("旧进货价")]
        public double OldPurchasePrice { get; set; }

        /// <summary>
        /// A null new price is distinct from zero; RetailPriceRate treats each case differently for
        /// purchase and retail prices.
        /// </summary>
        [Desc("新进货价"), AllowNull]
        public double? NewPurchasePrice { get; set; }

        [Desc("旧批发价")]
        public double OldSalesPrice { get; set; }

        [Desc("新批发价"), AllowNull]
        public double? NewSalesPrice { get; set; }

        [Desc("旧零售价")]
        public double OldRetailPrice { get; set; }
        [Desc("旧零售金额")]
        public double OldRetailAmt { get; set; }
        [Desc("新零售价"), AllowNull]
        public double? NewRetailPrice { get; set; }

        [Desc("新零售金额"), AllowNull]
        public double? NewRetailAmt { get; set; }

        [Desc("零售金额差异")]
        public double RetailAmtDiff { get; set; }

        [Desc("旧会员价")]
        public double OldVipPrice { get; set; }

        [Desc("新会员价"), AllowNull]
        public double? NewVipPrice { get; set; }



        [Desc("旧配送价")]
        public double OldDeliveryPrice { get; set; }

        [Desc("新配送价"), AllowNull]
        public double? NewDeliveryPrice { get; set; }



        [Desc("旧会员价一")]
        public double OldVipPrice2 { get; set; }

        [Desc("新会员价一"), AllowNull]
        public double? NewVipPrice2 { get; set; }

        [Desc("旧会员价二")]
        public double OldVipPrice3 { get; set; }

        [Desc("新会员价二"), AllowNull]
        public double? NewVipPrice3 { get; set; }

        [Desc("旧会员价三")]
        public double OldVipPrice4 { get; set; }

        [Desc("新会员价三"), AllowNull]
        public double? NewVipPrice4 { get; set; }

        [Desc("旧会员价四")]
        public double OldVipPrice5 { get; set; }

        [Desc("新会员价四"), AllowNull]
        public double? NewVipPrice5 { get; set; }

        [Desc("旧最低售价")]
        public double OldMinRetailPrice { get; set; }
        [Desc("新最低售价"), AllowNull]
        public double? NewMinRetailPrice { get; set; }
        /// <summary>
        /// Yields 0 when no barcode-unit row matches this ItemId and Barcode pair and 1 otherwise,
        /// exposed as a string.
        /// </summary>
        [Derive("case when e.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }



        /// <summary>
        /// Copied from the header sheet; RetailPriceRate switches on its value "2".
        /// </summary>
        [Desc("调价范围"), Derive("g.PriceFlag")]
        public string PriceFlag { get; set; }

        /// <summary>
        /// Returns the gross margin as a percentage string with two decimals, formatted with the
        /// current culture. Under PriceFlag "2" the old purchase price is used; otherwise the new
        /// one is used when VarToFloat gives at least 0, else the old one. The retail price is the
        /// new one when it is above 0, else the old one. Example: purchase 8 and retail 10 give (10
        /// - 8) / 10 * 100 = "20.00". When the retail price is not positive, or Dequal finds the
        /// purchase price equal to 0 at precision 4, the result is "0".
        /// </summary>
        [Calc, Desc("毛利率")]
        public string RetailPriceRate
        {
            get
            {
                string result = "0";
                double purchasePrice = 0;
                double retailPrice = 0;

                if (this.PriceFlag == "2")
                {
                    purchasePrice = OldPurchasePrice;
                }
                else
                {
                    purchasePrice = BaseUtil.VarToFloat(this.NewPurchasePrice) >= 0 ? BaseUtil.VarToFloat(this.NewPurchasePrice) : OldPurchasePrice;
                }

                retailPrice = BaseUtil.VarToFloat(this.NewRetailPrice) > 0 ? BaseUtil.VarToFloat(this.NewRetailPrice) : OldRetailPrice;
                if (retailPrice > 0 && !BaseUtil.Dequal(purchasePrice, 0, 4))
                {
                    result = (((retailPrice - purchasePrice) / retailPrice) * 100).ToString("f2");
                }
                else
                {
                    result = "0";
                }
                
                return result;
            }
            // Assignments are discarded, so the value is recomputed from the price fields on every
            // read.
            set { }
        }

    }
}
