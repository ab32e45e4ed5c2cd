/*
 * Carries purchase settings for a view as plain auto-properties, with no logic, validation or
 * calls between members, so whatever fills an instance decides every value. Most switches are int
 * codes whose meanings are listed in the summaries. The supplier region and supplier numbering
 * options come as a bool flag placed beside a string or int value. Supplier custom fields travel
 * as a list of CustomProperty. Until assigned, int members read 0, bool members false, and string
 * and list members null.
 */
using PelmeRa.Model;
using System.Collections.Generic;
using PelmeRa.Bll;

namespace PelmeRa.Web.ViewModel.Purchase
{
    /// <summary>
    /// The class sets no defaults of its own, so a code of 0 and a code that was never set look the
    /// same to a reader; a caller that must tell them apart has to track that elsewhere.
    /// </summary>
    public class ViewPurchaseSetting
    {
        #region 自动补货订货参数
        /// <summary>
        /// 是否允许修改转换系数 0:不允许1：允许
        /// </summary>
        public int Purchase_AllowUpdateUnitFactor { get; set; }
        /// <summary>
        /// 自动补货价格优先级：0：低进价且低售价，低进价优先；1：低进价优先
        /// </summary>
        public int Purchase_AutoPurchase_LowPricePriority { get; set; }
        /// <summary>
        /// 是否生产连锁店自采自购申请单：0：否，1：是
        /// </summary>
        public int Purchase_AutoPurchase_Self { get; set; }
        /// <summary>
        /// 是否一次性弹出供应商其他条码：0：不显示，1：显示
        /// </summary>
        public int Purchase_MoreBarcode_Display { get; set; }
        #endregion
        #region 采购收货相关

        /// <summary>
        /// 根据金额反算价格:0：否，1：是
        /// </summary>
        public int Purchase_ReceivingNote_CalcPriceByAmt { get; set; }
        /// <summary>
        /// 修改零售价不修改毛利：0：不修改毛利，1：零售调价单自动调整零售价
        /// </summary>
        public int Purchase_ReceivingNote_AdjuctRetailPrice { get; set; }
        /// <summary>
        /// 更新供应商进价:0:不修改，1：当时进价，2：最新进价
        /// </summary>
        public int Purchase_ReceivingNote_UpdateSupPrice { get; set; }
        /// <summary>
        /// 更新转换系数：0：不更新，1：自动更新（仅仅更新转换系数）;2:自动更新（保留最新一张单据的转换系数）
        /// </summary>
        public int Purchase_ReceivingNote_UpdateUnitFactor { get; set; }

        /// <summary>
        /// 采购入库-业务部维护商品，但采购员或财务员无权维护时：0：不允许维护，1：允许维护（仅当采购和财务权限都没有商品维护功能时生效）
        /// </summary>
        public int Purchase_Update_Item_Supplier { get; set; }
        /// <summary>
        /// //根据最近进货单更新最新成本:0：不更新，1：更新最近进货单更新成本
        /// </summary>
        public int Purchase_UpdateSelfPrice_ByLastReceiveNote { get; set; }

        #endregion
        #region 供应商管理
        /// <summary>
        /// 供应商是否使用地区管理：0：否，1：是
        /// </summary>
        public bool Purchase_SupplierRegion_Levels_Enabled { get; set; }
        /// <summary>
        /// 供应商地区长度：001111222
        /// </summary>
        public string Purchase_SupplierRegion_Levels { get; set; }
        /// <summary>
        /// Bool switch paired with Purchase_SupplierRegion_LevelLength below, in the same way
        /// Purchase_SupplierRegion_Levels_Enabled sits beside Purchase_SupplierRegion_Levels;
        /// nothing here ties the two, so a false flag leaves the length string as it was.
        /// </summary>
        public bool SupplierRegionLength_Enabled { get; set; }
        /// <summary>
        /// Level-length text kept as a string; nothing here parses or checks it, so an empty or
        /// null value passes through unchanged.
        /// </summary>
        public string Purchase_SupplierRegion_LevelLength { get; set; }
        /// <summary>
        /// 供应商自动编号：0：否，1：是
        /// </summary>
        public bool Purchase_Supplier_AutoId_Enabled { get; set; }

        /// <summary>
        /// Numeric value for supplier auto-numbering, held as an int beside the
        /// Purchase_Supplier_AutoId_Enabled flag; the two are assigned independently.
        /// </summary>
        public int Purchase_Supplier_AutoId_Value { get; set; }
        /// <summary>
        /// Type and length each get their own enable flag followed by a string value, and the
        /// string keeps its content whatever the flag holds.
        /// </summary>
        public bool Purchase_Supplier_AutoId_Type_Enabled { get; set; }
        public string Purchase_Supplier_AutoId_Type { get; set; }
        public bool Purchase_Supplier_AutoId_Length_Enabled { get; set; }
        public string Purchase_Supplier_AutoId_Length { get; set; }
        /// <summary>
        /// 供应商名称重复检查：0：否，1：是
        /// </summary>
        public int Purchase_Supplier_NameDuplicated_Value { get; set; }
        /// <summary>
        /// 管理商品供应关系:0：不管理，1：管理商品供应商等级，2：管理商品供应关系
        /// </summary>
        public int Purchase_Manage_ItemSup_Value { get; set; }

        #endregion

        #region 采购
        /// <summary>
        ///修改采购价0:不修改 1.修改到商品资料，2.修改到供应商商品资料
        /// </summary>
        public int Purchase_Update_ItemSupPrice_Value { get; set; }
        /// <summary>
        /// 检查采购订单
        /// </summary>
        public int Purchase_ReceivingNote_CheckOrder_Value { get; set; }
        /// <summary>
        /// 允许多次验收：0:不允许，1:允许,2.允许多次验收要求全部验收完成
        /// </summary>
        public int Purchase_ReceivingNote_AllowMoreReceiving_Value { get; set; }
        /// <summary>
        /// 检查最近进价：0：不检查。1：检查（参照供应商最近采购价）
        /// </summary>
        public int Purchase_ReceivingNote_CheckLastPurchasePrice_Value { get; set; }
        /// <summary>
        /// 检查采购价：0：不检查。1：检查（参照供应商商品资料进价）
        /// </summary>
        public int Purchase_ReceivingNote_CheckPurchasePrice_Value { get; set; }
        /// <summary>
        /// 检查对应的采购单
        /// </summary>
        public int Purchase_Returning_CheckVoucher_Value { get; set; }
        /// <summary>
        /// 检查采购订单数量：0：不检查。1：检查
        /// </summary>
        public int Purchase_ReceivingNote_CheckOrderQty_Value { get; set; }
        /// <summary>
        /// 从单据调入:0：否，1：是
        /// </summary>
        public int Purchase_ReceivingNote_FromVoucherSheet_Value { get; set; }
        /// <summary>
        /// 采购入库不检查新采购价产生调价单
        /// </summary>
        public int Purchase_ReceivingNote_NewPurchasePrice_Value { get; set; }
        /// <summary>
        /// 检查备注
        /// </summary>
        public int Purchase_ReceivingNote_CheckMemo_Value { get; set; }
        /// <summary>
        /// 采购不检查金额 0：检查 1：不检查；确保进出生意等量,商品的数量和金额至少有一个要对应
        /// </summary>
        public int Purchase_ReceivingNote_CheckMoneyInvariant_Value { get; set; }
        /// <summary>
        /// Payment days held as a string, unlike the neighbouring int _Value switches, so numeric
        /// use needs parsing, and an empty or null string gets no default here.
        /// </summary>
        public string Purchase_ReceivingNote_PayDays { get; set; }
        /// <summary>
        /// 采购订单有效时间
        /// </summary>
        public string Purchase_Order_ValidDays { get; set; }
        #endregion

        /// <summary>
        /// 供应商自定义字段
        /// </summary>
        public List<CustomProperty> CustomData { get; set; }
    }
}
