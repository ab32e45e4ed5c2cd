using ElleRio.BaseInfo;
using System;

namespace ElleRio.Api
{
    /// <summary>
    /// 电子排零返回实体类
    /// </summary>
    public class GetELSEntity
    {
        /// <summary>
        /// 分店编码
        /// </summary>
        public String Branch_no { get; set; }

        /// <summary>
        /// 分店名字
        /// </summary>
        public String Branch_name { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string Item_no { get; set; }

        /// <summary>
        /// 商品货号
        /// </summary>
        public string Item_subno { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string item_name { get; set; }

        /// <summary>
        /// 拼音码
        /// </summary>
        public string Py_str { get; set; }

        /// <summary>
        /// 商品状态
        /// </summary>
        public string Lifecycle_flag { get; set; }

        /// <summary>
        /// 品牌编码
        /// </summary>
        public string Item_brandno { get; set; }

        /// <summary>
        /// 品牌名称
        /// </summary>
        public string Item_brandname { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        public string Unit_no { get; set; }

        /// <summary>
        /// 生鲜码
        /// </summary>
        public string Sx_flag { get; set; }

        /// <summary>
        /// 产品区域
        /// </summary>
        public string product_area { get; set; }

        /// <summary>
        /// 材料尺寸
        /// </summary>
        public string item_size { get; set; }

        /// <summary>
        /// 单位系数
        /// </summary>
        public decimal unit_factor { get; set; }

        /// <summary>
        /// 大类编码
        /// </summary>
        public string level1_item_clsno { get; set; }

        /// <summary>
        /// 大类名字
        /// </summary>
        public string level1_item_clsname { get; set; }

        /// <summary>
        /// 中类编码
        /// </summary>
        public string Level2_item_clsno { get; set; }

        /// <summary>
        /// 中类名称
        /// </summary>
        public string Level2_item_clsname { get; set; }

        /// <summary>
        /// 小类编码
        /// </summary>
        public string Level3_item_clsno { get; set; }

        /// <summary>
        /// 小类名称
        /// </summary>
        public string Level3_item_clsname { get; set; }

        /// <summary>
        /// 细类编码
        /// </summary>
        public string Level4_item_clsno { get; set; }

        /// <summary>
        /// 细类名称
        /// </summary>
        public string Level4_item_clsname { get; set; }

        /// <summary>
        /// 末级编码
        /// </summary>
        public string Level5_item_clsno { get; set; }

        /// <summary>
        /// 末级名称
        /// </summary>
        public string Level5_item_clsname { get; set; }

        /// <summary>
        /// 分类编码
        /// </summary>
        public string Level6_item_clsno { get; set; }

        /// <summary>
        /// 分类名称
        /// </summary>
        public string Level6_item_clsname { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        public decimal Sale_price { get; set; }

        /// <summary>
        /// 特价
        /// </summary>
        public decimal Spec_price { get; set; }

        /// <summary>
        /// 会员价
        /// </summary>
        public decimal Vip_price { get; set; }

        /// <summary>
        /// VIP价1
        /// </summary>
        public decimal Vip_price1 { get; set; }

        /// <summary>
        /// VIP价2
        /// </summary>
        public decimal Vip_price2 { get; set; }

        /// <summary>
        /// 会员特价
        /// </summary>
        public decimal Vipspec_price { get; set; }

        /// <summary>
        /// 特价开始日
        /// </summary>
        public string spec_start_date { get; set; }

        /// <summary>
        /// 特价结束日
        /// </summary>
        public string spec_end_date { get; set; }

        /// <summary>
        /// 特价开始时间
        /// </summary>
        public string spec_start_time { get; set; }

        /// <summary>
        /// 特价结束时间
        /// </summary>
        public string spec_end_time { get; set; }

        /// <summary>
        /// 会员特价开始日
        /// </summary>
        public string vipspec_start_date { get; set; }

        /// <summary>
        /// 会员特价结束日
        /// </summary>
        public string vipspec_end_date { get; set; }

        /// <summary>
        /// 会员特价开始时间
        /// </summary>
        public string vipspec_start_time { get; set; }

        /// <summary>
        /// 促销原因
        /// </summary>
        public string promo_reason { get; set; }

        /// <summary>
        /// 库存
        /// </summary>
        public decimal Stock_qty { get; set; }

        /// <summary>
        /// 安全库存
        /// </summary>
        public decimal Stock_min { get; set; }

        /// <summary>
        /// 天平均
        /// </summary>
        public decimal Days_saleqty { get; set; }

        /// <summary>
        /// 今天销售
        /// </summary>
        public decimal today_saleqty { get; set; }

        /// <summary>
        /// 累计销量
        /// </summary>
        public decimal sum_saleqty { get; set; }

        /// <summary>
        /// 货架
        /// </summary>
        public string shelf_no { get; set; }

        /// <summary>
        /// 货架名称
        /// </summary>
        public string shelf_name { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public String Supcust_no { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        public String supcust_name { get; set; }

        /// <summary>
        /// 已订购
        /// </summary>
        public decimal orderway_qty { get; set; }

        /// <summary>
        /// 保质期
        /// </summary>
        public string valid_days { get; set; }

        /// <summary>
        /// 成分
        /// </summary>
        public string Item_component { get; set; }

        /// <summary>
        /// 累计会员积分
        /// </summary>
        public Decimal member_points { get; set; }

        /// <summary>
        /// 类型 
        /// </summary>
        public string Item_dptno { get; set; }

        /// <summary> 
        /// 类型名称
        /// </summary>
        public string Item_dptname { get; set; }

            
    }
}
