/*
 * Holds customer and sales-document settings for a view as auto-properties with no logic of their
 * own. Switches are int codes such as 0 or 1, a few multi-choice values are strings, and customer
 * custom fields come as a list of CustomProperty. Unset ints read 0, and strings and the list read
 * null.
 */
using System.Collections.Generic;
using PelmeRa.Bll;
using PelmeRa.Web;
using PelmeRa.Model;

namespace PelmeRa.Web.ViewModel.Sales
{
    public class ViewSalesSetting
    {
        /// <summary>
        /// 客户是否使用地区管理：0：否，1：是
        /// </summary>
        public int Sales_CustomerRegion_Levels_Enabled { get; set; }
        /// <summary>
        /// Region levels and level lengths are plain strings with no parsing here, and they sit
        /// beside the int enable switch without being gated by it.
        /// </summary>
        public string Sales_CustomerRegion_Levels { get; set; }
        public string Sales_CustomerRegion_LevelLength { get; set; }
        /// <summary>
        /// 客户自动编号：0：否，1：是
        /// </summary>
        public int Sales_Customer_AutoId_Enabled { get; set; }
        /// <summary>
        /// 客户自动编号：0：否，1：是
        /// </summary>
        public int Sales_Customer_AutoId { get; set; }
        /// <summary>
        /// Numbering type and length are free strings; the class accepts any text, including empty.
        /// </summary>
        public string Sales_Customer_AutoId_Type { get; set; }
        public string Sales_Customer_AutoId_Length { get; set; }
        /// <summary>
        /// Int switches without summaries; like the documented ones, they read 0 when not assigned.
        /// </summary>
        public int Sales_Customer_NameDuplicated { get; set; }
        public int Sale_Customer_Phone { get; set; }
        public int Customer_BrowseCustomer_CurrentBranch { get; set; }

        /// <summary>
        /// 销售订单有效时间
        /// </summary>
        public string Sales_Order_ValidDays { get; set; }
        /// <summary>
        /// 销售开票付款日期：0：否，1：强制开票日期与付款日期相同;2:强制付款日期等于开票日期加票结天数';
        /// </summary>
        public int Sales_SalesTicket_PayDateFlag { get; set; }
        /// <summary>
        /// 检查订单量方式：0：不检查;1:检查订单量;2:检查金额;3:检查数量且检查订单量,4:检查数量且检查金额;5:检查数量且检查金额或订单量;6:检查单据业务数量且检查金额或订单量
        /// </summary>
        public string Sales_SalesTicket_CheckOrder { get; set; }
        /// <summary>
        /// 检查对应的销售订单：0：否，1：是
        /// </summary>
        public int Sales_SalesReturning_CheckVoucher { get; set; }
        /// <summary>
        /// 禁止修改零售价：0：否，1：是
        /// </summary>
        public int Sales_Forbid_Modify_ItemPrice { get; set; }
        /// <summary>
        /// 根据金额反算价格：0：否，1：是
        /// </summary>
        public int Sales_CalcPriceByAmt { get; set; }
        /// <summary>
        /// 更新客户最新价格：0：否，1：是
        /// </summary>
        public int Sales_Update_CustomerItemPrice { get; set; }
        /// <summary>
        /// Separate int switch from Sales_Update_CustomerItemPrice above; the two can hold
        /// different values because nothing here links them.
        /// </summary>
        public int SalesTicket_Update_CustomerItemPrice { get; set; }
        /// <summary>
        /// 销售信用额度管理方式:0：不管理，1:自动管理，2：手动管理
        /// </summary>
        public int Sales_Customer_CreditLine_Manage { get; set; }

        /// <summary>
        /// 单位差异订货设置：0：否，1：是，单位不同商品订货时限订货单位差异大的商品
        /// </summary>
        public int Sales_BigItem_To_SmallItem { get; set; }

        /// <summary>
        /// 客户专属价格，0：配送价，1：零售价(不反算成本价，售价、成本...独立的，折扣档同时最多支持7档)；
        /// </summary>
        public string Customer_GradePrice_Type { get; set; }

        /// <summary>
        /// 客户对象-自定义字段
        /// </summary>
        public List<CustomProperty> CustomPropertySetting { get; set; }
    }
}
