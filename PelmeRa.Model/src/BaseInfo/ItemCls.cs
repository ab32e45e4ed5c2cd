/*
 * Describes one product category row of the ItemCls table. The table is joined to itself as p, so
 * PName carries the parent category's name, looked up through ParentId. Besides the hierarchy, a
 * row holds wholesale, retail, delivery and member markup rates, a commission rate, front-end sale
 * and kitchen-print flags, and a negative-stock rule whose code is turned into a label in SQL. The
 * nested fld class hands out field metadata by name for searches.
 */
using System;

namespace PelmeRa.Model.BaseInfo
{
    using Model = LanteTec.Model;

     [Model.Desc("商品类别")]
    [Model.Table("ItemCls")]
     [Model.Join("ItemCls", "p", "p.id = a.ParentId")]
    public class ItemCls : Model.Entity
    {
        [Model.PK]
        [Model.Desc("类别编码")]
        public string Id { get; set; }

        [Model.Desc("类别名称")]
        [Model.Title]
        public string Name { get; set; }
        [Model.Desc("上级类别编码")]
      
        public string ParentId { get; set; }

        [Model.Derive("p.Name")]
        [Model.Desc("上级类别名称")]
        public string PName { get; set; }

        [Model.Desc("级别")]
        public String Level { get; set; }

        [Model.Desc("提成比例")]
        public double CommissionRate { get; set; }        

        [Model.Desc("末级类别标志")]
        [Model.CharBool]
        public Boolean BottomClsFlag { get; set; }

        [Model.Desc("前台销售")]
        [Model.CharBool]
        public Boolean PosSale { get; set; }

        [Model.Desc("前台厨打")]
        [Model.CharBool]
        public Boolean PosKitchenPrint { get; set; }

        [Model.Desc("负库存出库")]
        public String StockNegative { get; set; }

        /// <summary>
        /// A null StockNegative counts as '4'. The codes map as follows: 0 no control, 1 prompt
        /// only, 2 not allowed, 3 follow the system setting, 4 follow the branch setting, so '2'
        /// shows 不允许. Any other code yields NULL, since the case has no else.
        /// </summary>
        [Model.Derive(@"(case isnull(a.StockNegative,'4') 
                  when '0' then '不控制'
                  when '1' then '仅提示'
                  when '2' then '不允许' 
                  when '3' then '同系统设置'
                  when '4' then '同机构设置' end)")]
        [Model.Desc("负库存出库")]
        public string StockNegativeName { get; set; }

        [Model.Desc("批发加价率")]
        public double SalesPriceRate { get; set; }

        [Model.Desc("零售加价率")]
        public double RetailPriceRate { get; set; }

        [Model.Desc("配送加价率")]
        public double DeliveryPriceRate { get; set; }

        [Model.Desc("会员加价率")]
        public double VipPriceRate { get; set; }

        [Model.Calc]
        [Model.Desc("默认经营模板编码")]
        public string ScopeId { get; set; }

        [Model.Calc]
        [Model.Desc("默认经营模板名称")] 
        public string scopesName { get; set; }

        [Model.Desc("排序")]
        public int SortLevel { get; set; }


        [Model.Desc("前台不要货标志")]
        [Model.CharBool]
        public Boolean EnquiryFlag { get; set; }

        /// <summary>
        /// The fields looked up by name, as in SearchBy(ItemCls.fld.Id.Name, ...).
        /// </summary>
        public static class fld
        {
            /// <summary>
            /// Each property looks its field up by string name on every read, so each string has to
            /// change along with the property it names if that property is renamed.
            /// </summary>
            public static Model.EntityFieldInfo Id { get { return Model.EntityGlobal.Instance.GetEntityInfo(typeof(ItemCls)).GetField("Id"); } }
            public static Model.EntityFieldInfo Name { get { return Model.EntityGlobal.Instance.GetEntityInfo(typeof(ItemCls)).GetField("Name"); } }
            public static Model.EntityFieldInfo ParentId { get { return Model.EntityGlobal.Instance.GetEntityInfo(typeof(ItemCls)).GetField("ParentId"); } }
        }
     }
}
