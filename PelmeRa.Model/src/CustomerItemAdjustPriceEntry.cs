using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 客户等级价格调价单子表
    /// </summary>
    [Desc("客户等级价格调价单子表"), Table("CustomerItemAdjustPriceEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = b.UnitId
                   left join ItemCls d on d.Id = b.ItemClsId
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode 
                   left join Unit f on f.Id = e.UnitId
                   left join Dict:CustomerItemPrice_PriceFlag y on y.Id = a.PriceFlag
                ")]
    public class CustomerItemAdjustPriceEntry: Entity
    {
        /// <summary>
        ///流水号
        /// </summary>
        [PK, Desc("流水号")]
        public double FlowId{get; set;}

        /// <summary>
        ///序号
        /// </summary>
        [Desc("序号")]
        public int Sequence{get; set;}

        /// <summary>
        ///商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId{get; set;}

        /// <summary>
        ///国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode{get; set;}

        /// <summary>
        ///商品名称
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					    else case when rtrim(e.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else e.BarcodeName
						    end
				    end")]
        public string ItemName{get; set;}

        /// <summary>
        ///价格类型
        /// </summary>
        [Desc("价格类型")]
        public string PriceFlag{get; set;}

        /// <summary>
        ///价格类型
        /// </summary>
        [Desc("价格类型"), Derive("y.Name")]
        public string PriceFlagName{get; set;}

        /// <summary>
        ///单位
        /// </summary>
        [Desc("单位"), Derive("case when e.itemId is null then  c.Id else f.Id end")]
        public string UnitId{get; set;}

        /// <summary>
        ///单位
        /// </summary>
        [Desc("单位"), Derive("case when e.itemId is null then  c.Name else f.Name end")]
        public string UnitName{get; set;}

        /// <summary>
        ///规格
        /// </summary>
        [Desc("规格"), Derive("b.Size")]
        public string Size{get; set;}

        /// <summary>
        ///批发价
        /// </summary>
        [Desc("批发价"), Precision(4)]
        public double PreferentialPrice{get; set;}

        /// <summary>
        ///浮动比例
        /// </summary>
        [Desc("浮动比例"), Precision(4)]
        public double Discount{get; set;}

        /// <summary>
        ///零售价
        /// </summary>
        [Desc("零售价"), Derive("case when e.itemId is null then b.RetailPrice else e.RetailPrice end")]
        public double RetailPrice{get; set;}

        /// <summary>
        ///备注
        /// </summary>
        [Desc("备注")]
        public string Memo{get; set;}

        /// <summary>
        ///基准价
        /// </summary>
        [Desc("基准价"), Precision(4)]
        public double JZPrice{get; set;}
    }
}
