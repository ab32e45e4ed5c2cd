using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 批发特价子表
    /// </summary>
    [Desc("批发特价单子表"), Table("SalesPriceAdjustEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode 
                   left join Dict:PromotionType y on y.Id = a.PromotionFlag
                ")]
    public class SalesPriceAdjustEntry : Entity
    {
        /// <summary>
        ///流水号
        /// </summary>
        [PK, Desc("流水号")]
        public double FlowId{get; set;}

        /// <summary>
        ///单据编号
        /// </summary>
        [Desc("单据编号")]
        public string SheetId{get; set;}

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
							then b.Name
							else e.BarcodeName
						end
				  end")]
        public string ItemName{get; set;}

        /// <summary>
        ///促销方式
        /// </summary>
        [Desc("促销方式")]
        public string PromotionFlag{get; set;}

        /// <summary>
        ///促销方式名称
        /// </summary>
        [Desc("促销方式名称"), Derive("y.Name")]
        public string PromotionFlagName{get; set;}

         /// <summary>
        ///折扣
        /// </summary>
        [Desc("折扣"), Precision(4)]
        public double Discount{get; set;}

        /// <summary>
        ///特价
        /// </summary>
        [Desc("特价")]
        public double PromotionPrice{get; set;}

    }
}
