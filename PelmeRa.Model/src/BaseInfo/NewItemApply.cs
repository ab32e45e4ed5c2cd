/*
 * Models an application for a new item, stored in the NewItemApply table. A row holds the proposed
 * item data (codes, units, prices, tax rates, POS flags, commission, colour and size), plus who
 * applied, from which branch, and the approval fields. Each code column gets its display name from
 * a left join in the type-level JoinTables string, and the status and valuation codes are turned
 * into labels by case expressions. RetailPriceRate is computed in code from two of the prices. The
 * colour and size list and texts are Calc properties with no Derive.
 */
using System;
using System.Collections.Generic;

namespace PelmeRa.Model.BaseInfo
{
    using Model = LanteTec.Model;

    [Model.Desc("商品")]
    [Model.Table("NewItemApply")]
    [Model.JoinTables(@" left join Unit b on b.Id = a.UnitId 
                   left join Unit x on x.Id = a.PurchaseUnit 
                   left join Unit y on y.Id = a.SalesUnit 
                   left join Unit z on z.Id = a.DeliveryUnit 
                   left join ItemBrand c on c.Id = a.ItemBrandId
                   left join ItemCls d on d.Id = a.ItemClsId               
                   left join Supplier e on e.Id = a.SupplierId
                   left join Operator g on g.Id=a.OperId
                   left join Branch m on m.Id = g.BranchId 
                   left join Operator h on h.Id=a.ApproveId
                   left join Dict:PickUpType type on type.Id=a.PickUpType
                   left join Dict:SaleWay j on j.Id = a.SellWay
                   left join Dict:DressSize ds on ds.Id = a.SizeOptionId
                   left join Dict:DressColour dc on dc.Id = a.ColourOptionId
                   ")]
    public class NewItemApply : Model.Entity
    {
        /// <summary>
        /// FlowId is a string here, unlike the double keys of the other entities, and it identifies
        /// the application; Id is only the proposed item code.
        /// </summary>
        [Model.PK]
        [Model.Desc("流水号")]
        public string FlowId { get; set; }

        [Model.Desc("商品编码")]
        public string Id { get; set; }

        [Model.Desc("国际条码")]
        public String Barcode { get; set; }

        [Model.Desc("经营方式")]
        public string SellWay { get; set; }
        /// <summary>
        /// SellWay holds the code, and Sell_Way holds its name from the SaleWay dictionary joined
        /// as j.
        /// </summary>
        [Model.Desc("经营方式")]
        [Model.Derive("j.Name")]
        public string Sell_Way { get; set; }

        [Model.Desc("商品名称")]
        public string Name { get; set; }

        [Model.Desc("助记码")]
        public String MnemonicCode { get; set; }

        [Model.Desc("商品简称")]
        public String SubName { get; set; }

        [Model.Desc("规格")]
        public string Size { get; set; }

        [Model.Desc("产地")]
        public String ProductPlace { get; set; }


        [Model.Desc("单位")]
        public String UnitId { get; set; }
        [Model.Desc("库存单位")]
        [Model.Derive("b.Name")]
        public string UnitName { get; set; }


        /// <summary>
        /// The purchase, wholesale and delivery units each pair a Unit code, its name from that
        /// unit's own alias, and a factor stored as a double with no attributes.
        /// </summary>
        [Model.Desc("采购单位")]
        public String PurchaseUnit { get; set; }
        [Model.Derive("x.Name")]
        public string PurchaseUnitName { get; set; }
        public double PurchaseUnitFactor { get; set; }

        [Model.Desc("批发单位")]
        public String SalesUnit { get; set; }
        [Model.Derive("y.Name")]
        public string SalesUnitName { get; set; }
        public double SalesUnitFactor { get; set; }

        [Model.Desc("配送单位")]
        public String DeliveryUnit { get; set; }
        [Model.Derive("z.Name")]
        public string DeliveryUnitName { get; set; }
        public double DeliveryUnitFactor { get; set; }

 

        [Model.Desc("类别编码")]
        public string ItemClsId { get; set; }
        [Model.Desc("类别名称")]
        [Model.Derive("d.Name")]
        public string ClsName { get; set; }


        [Model.Desc("品牌编码")]
        public String ItemBrandId { get; set; }
        [Model.Desc("品牌名称")]
        [Model.Derive("c.Name")]
        public string BrandName { get; set; }


        [Model.Desc("供应商编码")]
        public String SupplierId { get; set; }
        [Model.Desc("供应商")]
        [Model.Derive("e.Name")]
        public string SupplierName { get; set; }

        [Model.Desc("管理库存标志")]
        [Model.CharBool]
        public Boolean StockFlag { get; set; }

        [Model.Desc("商品状态")]
        public String ItemStatus { get; set; }
        /// <summary>
        /// A null status counts as '0' (normal), '1' is pre-obsolete and '2' is obsolete. Any other
        /// code gives a null label, since the case has no else.
        /// </summary>
        [Model.Derive(@"(case isnull(a.ItemStatus,'0') 
                  when '0' then '正常'
                  when '1' then '预淘汰'
                  when '2' then '淘汰' end)")]
        [Model.Desc("商品状态")]
        public string ItemStatusName { get; set; }

        /// <summary>
        /// Every price field carries Precision(4), which the tax and commission rates below do not.
        /// </summary>
        [Model.Desc("进货价")]
        [Model.Precision(4)]
        public Double PurchasePrice { get; set; }

        [Model.Desc("批发价")]
        [Model.Precision(4)]
        public Double SalesPrice { get; set; }

        [Model.Desc("零售价")]
        [Model.Precision(4)]
        public Double RetailPrice { get; set; }

        [Model.Desc("最低售价")]
        [Model.Precision(4)]
        public Double MinRetailPrice { get; set; }

        [Model.Desc("配送价")]
        [Model.Precision(4)]
        public Double DeliveryPrice { get; set; }

        [Model.Desc("会员价")]
        [Model.Precision(4)]
        public Double VipPrice { get; set; }
        [Model.Desc("会员价一")]
        [Model.Precision(4)]
        public Double VipPrice2 { get; set; }
        [Model.Desc("会员价二")]
        [Model.Precision(4)]
        public Double VipPrice3 { get; set; }
        [Model.Desc("会员价三")]
        [Model.Precision(4)]
        public Double VipPrice4 { get; set; }
        [Model.Desc("会员价四")]
        [Model.Precision(4)]
        public Double VipPrice5 { get; set; }


        [Model.Desc("进项税率")]
        public Double PurchaseTaxRate { get; set; }

        [Model.Desc("销项税率")]
        public Double SalesTaxRate { get; set; }

        [Model.Desc("保质天数")]
        public int ShelfLife { get; set; }

        [Model.Desc("失效预警天数")]
        public int DisPreDays { get; set; }

        [Model.Desc("门店调价标志")]
        [Model.CharBool]
        public Boolean BranchPriceAdjustFlag { get; set; }

        [Model.Desc("前台折扣标志")]
        [Model.CharBool]
        public Boolean POSDiscountFlag { get; set; }

        [Model.Desc("前台议价标志")]
        [Model.CharBool]
        public Boolean POSBargainingFlag { get; set; }

        [Model.Desc("前台赠送标志")]
        [Model.CharBool]
        public Boolean POSPresentFlag { get; set; }

        [Model.Desc("前台退换货标志")]
        [Model.CharBool]
        public Boolean POSSwapFlag { get; set; }

        [Model.Desc("退换货天数")]
        public int POSSwapDays { get; set; }

        [Model.Desc("联营扣率")]
        public Double PoolRate { get; set; }

        [Model.Desc("积分标志")]
        [Model.CharBool]
        public Boolean IntegralFlag { get; set; }

        [Model.Desc("积分金额")]
        public Double IntegralScore { get; set; }

        [Model.Desc("营业员提成方式")]
        public String AssistantCommissionFlag { get; set; }

        [Model.Desc("营业员提成比例")]
        public Double AssistantCommissionRate { get; set; }

        [Model.Desc("营业员提成金额")]
        public Double AssistantCommissionAmt { get; set; }


        [Model.Desc("创建人")]
        public String OperId { get; set; }
        [Model.Derive("rtrim(g.Name)")]
        [Model.Desc("创建人")]
        public string OperName { get; set; }

        /// <summary>
        /// The applying branch is not a column of its own: it is the creator's g.BranchId, trimmed,
        /// and BranchName is read from Branch m joined on g.BranchId. Because this is resolved at
        /// query time, moving the operator to another branch changes what existing applications
        /// show.
        /// </summary>
        [Model.Desc("申请机构")]
        [Model.Derive("rtrim(g.BranchId)")]
        public string BranchId { get; set; }
        [Model.Derive("m.Name")]
        [Model.Desc("申请机构名称")]
        public string BranchName { get; set; }



        [Model.Desc("创建日期")]
        public DateTime OperDate { get; set; }

        [Model.Desc("第三方编码")]
        public String ThirdPartyID { get; set; }

        [Model.Desc("提货方式")]
        public String PickUpType { get; set; }
        [Model.Desc("提货方式")]
        [Model.Derive("type.Name")]
        public string PickUpTypeName { get; set; }

        [Model.Desc("服务类商品")]
        [Model.CharBool]
        public Boolean ServesItemFlag { get; set; }

        [Model.Desc("计价方式")]
        public String ValuationFlag { get; set; }
        /// <summary>
        /// A null value counts as '0' (ordinary), '1' is priced by weight and '2' by piece; any
        /// other code gives a null label.
        /// </summary>
        [Model.Derive(@"(case isnull(a.ValuationFlag,'0') 
                  when '0' then '普通'
                  when '1' then '计重'
                  when '2' then '计件' end)")]
        [Model.Desc("计价方式")]
        public string ValuationFlagName { get; set; }

        [Model.Desc("允许前台定价的")]
        [Model.CharBool]
        public Boolean RetailSetPriceFlag { get; set; }

        [Model.Desc("等级商品")]
        [Model.CharBool]
        public Boolean GradeItemFlag { get; set; }

        /// <summary>
        /// These three are marked Calc like RetailPriceRate but have no Derive expression, and
        /// nothing in this class fills them.
        /// </summary>
        [Model.Calc]
        public List<ItemColourSize> ItemColourSizeList { get; set; }

        [Model.Calc]
        public string DColour { get; set; }

        [Model.Calc]
        public string DSize { get; set; }

        [Model.Desc("颜色编码")]
        public String ColourOptionId { get; set; }
        [Model.Desc("颜色名称")]
        [Model.Derive("dc.Name")]
        public string ColourOptionName { get; set; }

        [Model.Desc("尺寸编码")]
        public String SizeOptionId { get; set; }

        [Model.Desc("颜色名称")]
        [Model.Derive("ds.Name")]
        public string SizeOptionName { get; set; }

        [Model.Desc("备注")]
        public String Memo { get; set; }

        [Model.Desc("隐藏")]
        [Model.CharBool]
        public Boolean DisplayObsoleteFlag { get; set; }


        /// <summary>
        /// ApproveId names the approving operator, who is joined as h and whose trimmed name fills
        /// ApproveName.
        /// </summary>
        [Model.Desc("审核人")]
        public String ApproveId { get; set; }
        [Model.Derive("rtrim(h.Name)")]
        [Model.Desc("审核人")]
        public string ApproveName { get; set; }

        [Model.Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Model.Desc("审核状态")]
        [Model.CharBool]
        public Boolean ApproveFlag { get; set; }

        /// <summary>
        /// Gross margin on the retail price as a percent string, recomputed from RetailPrice and
        /// PurchasePrice on every read.
        /// </summary>
        [Model.Calc]
        [Model.Desc("毛利率")]
        public String RetailPriceRate
        {
            get
            {
                String rate="0";
                // A retail price of zero or below returns the plain string "0" instead of a
                // percent, which also avoids dividing by zero.
                if(RetailPrice >0)
                {
                    // For example, retail 10 and purchase 8 give (10-8)/10 = 0.2, formatted by
                    // "p2" as 20.00% in the current culture's percent style; a purchase price of
                    // 12 gives -20.00%.
                    rate=((RetailPrice-PurchasePrice)/RetailPrice).ToString("p2");
                }
                return rate;
            }
                
            // Assigned values are dropped, so the property always reflects the current prices.
            set { }
        }

    }
}
