using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 商品实体
    /// </summary>
    [Table("Item")]
    [JoinTables(@" left join Unit b on b.Id = a.UnitId 
                   left join Unit x on x.Id = a.PurchaseUnit 
                   left join Unit y on y.Id = a.SalesUnit 
                   left join Unit z on z.Id = a.DeliveryUnit 
                   left join ItemBrand c on c.Id = a.ItemBrandId
                   left join ItemCls d on d.Id = a.ItemClsId
                   left join Dict:SaleWay j on j.Id = a.SellWay

                   ")]
    public class ItemTakeOut : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Calc]
        public int FlowId
        {
            // The first read of FlowId takes a new number and stores it on the instance, so
            // later reads on the same object return the same value.
            get
            {
                // The counter is process-wide and starts at zero, so numbers run 1, 2, 3 across
                // all ItemTakeOut objects and restart when the process restarts.
                if (flowId == null)
                    flowId = AuthFlowId.GetAuthFlowId();
                return flowId.Value;
            }
        }

        private int? flowId;

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string Id { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式")]
        public string SellWay { get; set; }

        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式")]
        [Derive("j.Name")]
        public string Sell_Way { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        public string Name { get; set; }

       
        /// <summary>
        /// 助记码
        /// </summary>
        [Desc("助记码")]
        public string MnemonicCode { get; set; }
       
        /// <summary>
        /// 商品简称
        /// </summary>
        [Desc("商品简称")]
        public string SubName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格")]
        public string Size { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        public string UnitId { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("库存单位")]
        [Derive("b.Name")]
        public string UnitName { get; set; }

        /// <summary>
        /// 采购单位
        /// </summary>
        [Desc("采购单位")]
        public string PurchaseUnit { get; set; }

        /// <summary>
        /// Name of the purchase unit, resolved through the x join on PurchaseUnit.
        /// </summary>
        [Derive("x.Name")]
        public string PurchaseUnitName { get; set; }

        /// <summary>
        /// Multiplier between the purchase unit and the stock unit; it carries no Desc or Derive
        /// attribute.
        /// </summary>
        public double PurchaseUnitFactor { get; set; }

        /// <summary>
        /// 批发单位
        /// </summary>
        [Desc("批发单位")]
        public string SalesUnit { get; set; }

        /// <summary>
        /// Name of the wholesale unit, resolved through the y join on SalesUnit.
        /// </summary>
        [Derive("y.Name")]
        public string SalesUnitName { get; set; }
        /// <summary>
        /// Multiplier between the wholesale unit and the stock unit.
        /// </summary>
        public double SalesUnitFactor { get; set; }

        /// <summary>
        /// 配送单位
        /// </summary>
        [Desc("配送单位")]
        public string DeliveryUnit { get; set; }

        /// <summary>
        /// Name of the delivery unit, resolved through the z join on DeliveryUnit.
        /// </summary>
        [Derive("z.Name")]
        public string DeliveryUnitName { get; set; }
        /// <summary>
        /// Multiplier between the delivery unit and the stock unit.
        /// </summary>
        public double DeliveryUnitFactor { get; set; }

        /// <summary>
        /// 采购因子
        /// </summary>
        [Desc("采购因子")]
        public int PurchaseFactor { get; set; }

        /// <summary>
        /// 类别编码
        /// </summary>
        [Desc("类别编码")]
        public string ItemClsId { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        [Desc("类别名称")]
        [Derive("d.Name")]
        public string ClsName { get; set; }


        /// <summary>
        /// 品牌
        /// </summary>
        [Desc("品牌编码")]
        public string ItemBrandId { get; set; }

        /// <summary>
        /// 品牌名称
        /// </summary>
        [Desc("品牌名称")]
        [Derive("c.Name")]
        public string BrandName { get; set; }
        /// <summary>
        /// 管理库存标志
        /// </summary>
        [Desc("管理库存标志")]
        [CharBool]
        public bool StockFlag { get; set; }

        /// <summary>
        /// 商品状态
        /// </summary>
        [Desc("商品状态")]
        public string ItemStatus { get; set; }

        /// <summary>
        /// 商品状态名称
        /// </summary>
        [Desc("商品状态")]
        [Derive("(case isnull(a.ItemStatus,'0') \r\n                  when '0' then '正常'\r\n                  when '1' then '预淘汰'\r\n                  when '2' then '淘汰' \r\n                  when '3' then '新品' end)")]
        public string ItemStatusName { get; set; }

         /// <summary>
        /// 进货价
        /// </summary>
        [Desc("进货价")]
        [Precision(4)]
        public double PurchasePrice { get; set; }

       

        /// <summary>
        /// 批发价
        /// </summary>
        [Desc("批发价")]
        [Precision(4)]
        public double SalesPrice { 
            get; 
            set; 
        }

        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Precision(4)]
        public double RetailPrice { get; set; }

        /// <summary>
        /// 最低售价
        /// </summary>
        [Precision(4)]
        [Desc("最低售价")]
        public double MinRetailPrice { get; set; }

        /// <summary>
        /// 配送价
        /// </summary>
        [Precision(4)]
        [Desc("配送价")]
        public double DeliveryPrice { get; set; }

        /// <summary>
        /// 会员价
        /// </summary>
        [Precision(4)]
        [Desc("会员价")]
        public double VipPrice { get; set; }

        /// <summary>
        /// 会员价一
        /// </summary>
        [Precision(4)]
        [Desc("会员价一")]
        public double VipPrice2 { get; set; }

        /// <summary>
        /// 会员价二
        /// </summary>
        [Precision(4)]
        [Desc("会员价二")]
        public double VipPrice3 { get; set; }

        /// <summary>
        /// 会员价三
        /// </summary>
        [Precision(4)]
        [Desc("会员价三")]
        public double VipPrice4 { get; set; }

        /// <summary>
        /// 会员价四
        /// </summary>
        [Precision(4)]
        [Desc("会员价四")]
        public double VipPrice5 { get; set; }

        /// <summary>
        /// 外卖最小库存数量
        /// </summary>
        [Desc("外卖最小库存数量")]
        public double EVTATIXLimitStockQty { get; set; }

    }

    /// <summary>
    /// Hands out row numbers for ItemTakeOut.FlowId from one static counter shared by all callers.
    /// </summary>
    public class AuthFlowId
    {
        /// <summary>
        /// Increment and read are two separate steps with no lock, so concurrent callers can
        /// receive the same number.
        /// </summary>
        private static int authFlowId = 0;
        public static int GetAuthFlowId()
        {
            // An int counter; after int.MaxValue calls it wraps to negative values under default
            // unchecked arithmetic.
            authFlowId++;
            return authFlowId;
        }
    }
}
