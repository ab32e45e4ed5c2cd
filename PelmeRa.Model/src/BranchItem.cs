using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 门店价格
    /// </summary>
    [Desc("门店价格")]
    [Table("ItemBranch")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Branch c on c.Id = a.BranchId
                  ")]
    public class BranchItem : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [Desc("门店编码")]
        public string BranchId { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [Desc("门店名称")]
        [Derive("rtrim(c.Name)")]
        public string BranchName { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive("rtrim(b.Name)")]
        public string ItemName { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        [Derive("rtrim(b.Barcode)")]
        public string Barcode { get; set; }

        /// <summary>
        /// 进货价
        /// </summary>
        [Desc("进货价")]
        public double PurchasePrice { get; set; }

        /// <summary>
        /// 批发价
        /// </summary>
        [Desc("批发价")]
        public double SalesPrice { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        public double RetailPrice { get; set; }



        /// <summary>
        /// 最低售价
        /// </summary>
        [Desc("最低售价")]
        public double MinRetailPrice { get; set; }

        /// <summary>
        /// 会员价
        /// </summary>
        [Desc("会员价")]
        public double VipPrice { get; set; }

        /// <summary>
        /// 配送价
        /// </summary>
        [Desc("配送价")]
        public double DeliveryPrice { get; set; }

        /// <summary>
        /// 商品状态
        /// </summary>
        [Desc("商品状态")]
        public string ItemStatus { get; set; }

        /// <summary>
        /// 商品状态名称
        /// </summary>
        [Desc("商品状态")]
        [Derive(@"(case isnull(a.ItemStatus,'0') 
                  when '0' then '正常'
                  when '1' then '停售'
                  when '2' then '淘汰' end)")]
        public string ItemStatusName { get; set; }

        /// <summary>
        /// 会员价一
        /// </summary>
        [Desc("会员价一")]
        public double VipPrice2 { get; set; }

        /// <summary>
        /// 会员价二
        /// </summary>
        [Desc("会员价二")]
        public double VipPrice3 { get; set; }

        /// <summary>
        /// 会员价三
        /// </summary>
        [Desc("会员价三")]
        public double VipPrice4 { get; set; }

        /// <summary>
        /// 会员价四
        /// </summary>
        [Desc("会员价四")]
        public double VipPrice5 { get; set; }
    }
}
