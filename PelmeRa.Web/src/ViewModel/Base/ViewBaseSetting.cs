using System.Collections.Generic;
using PelmeRa.Bll;
using PelmeRa.Model;

namespace PelmeRa.Web.ViewModel.Base
{
    /// <summary>
    /// Item and branch basics. Here, every setting except the two custom-property lists is a public
    /// field rather than a property, so code that looks only at properties sees just those two
    /// lists. The tax rates are text fractions such as 0.06, so 13% is stored as 0.13. The 13-digit
    /// and 18-digit scale barcode flags use 0 and 2, not 0 and 1.
    /// </summary>
    public class ViewBaseSetting
    {

        #region 地区部分
        /// <summary>
        /// 分店地区长度：00011
        /// </summary>
        public string Base_BranchRegion_Levels;
        /// <summary>
        /// 分店地区长度：长度分别是1位，1位
        /// </summary>
        public string Base_BranchRegion_LevelLength;
        #endregion

        #region 商品部分
        /// <summary>
        /// 商品自动编号：0：否，1：是
        /// </summary>
        public int Base_Item_AutoId;
        /// <summary>
        /// 商品自动编号类型：数字，数字和字母混合
        /// </summary>
        public string Base_Item_AutId_Type;
        /// <summary>
        /// 商品自动编号位数：9000
        /// </summary>
        public string Base_Item_AutoId_Length;
        /// <summary>
        /// 商品编号前缀
        /// </summary>
        public string Base_Item_Id_Prefix;
        /// <summary>
        /// //商品名称重复检查：0：否，1：是
        /// </summary>
        public int Base_Item_NameDuplicated;
        /// <summary>
        /// 商品条码检查：0：否，1：是
        /// </summary>
        public int Base_Item_Barcode;
        /// <summary>
        /// 商品分类地区长度：001111222
        /// </summary>
        public string Base_ItemCls_Levels;
        /// <summary>
        /// 商品分类地区长度：长度分别是1位，1位
        /// </summary>
        public string Base_ItemCls_LevelLength;
        /// <summary>
        /// 编辑商品分类的时候只能选末级考核分类
        /// </summary>
        public int Base_Item_BottomClsId;
        /// <summary>
        /// 改价申请单审核改变所有分店对应的商品价格
        /// </summary>
        public int Base_Item_PriceAdjust;
        /// <summary>
        /// 价格调整是否发布公告牌：0：否，1：是
        /// </summary>
        public int Base_Item_PriceAdjustToBulletin;
        /// <summary>
        /// 促销方案是否发布公告牌：0：否，1：是
        /// </summary>
        public int Base_Item_PromotionToBulletin;
        /// <summary>
        /// 自动生成分店自编码：0：否，1：是
        /// </summary>
        public int Base_Item_AutoBarcode;
        /// <summary>
        ///分店自动生成条码时是否检查条码重复：0：否，1：是
        /// </summary>
        public int Base_Item_BarcodeVerify;
        /// <summary>
        /// 连锁价格设置：0：促销设置中的商品成交价格允许设零；1：促销设置中的商品成交价格禁止设零（以回车保存为准）
        /// </summary>
        public int ItemInfoConsent_Brand;
        /// <summary>
        /// 商品编号长度设置
        /// </summary>
        public string Base_Item_AutId_Len;
        /// <summary>
        /// 是否开启徽印条码防伪【1开启，0不开启】
        /// </summary>
        public int EnableCloudBarcode;
        #endregion
        #region 取货方式
        /// <summary>
        /// 取货方式
        /// </summary>
        public string PickUpType;
        /// <summary>
        /// These four bools sit beside the PickUpType string. Nothing in this type keeps them
        /// consistent with that string or with each other.
        /// </summary>
        public bool Retail_PickUpType_Now;
        public bool Retail_PickUpType_SelfTake;
        public bool Retail_PickUpType_Send;
        public bool Retail_PickUpType_OurSelfSend;
        #endregion
        #region 税率
        /// <summary>
        /// 进项税率：0.06  点击自动获取商品类型 自动改为13%
        /// </summary>
        public string Base_Item_Purchase_TaxRate;
        /// <summary>
        /// 销项税率：0.13  点击自动获取商品类型 自动改为13%
        /// </summary>
        public string Base_Item_Sales_TaxRate;
        #endregion

        #region 生鲜秤
        /// <summary>
        /// 生鲜标识
        /// </summary>
        public string Fresh_BarCode_Mark;
        /// <summary>
        /// 码洋保留小数位数
        /// </summary>
        public string Fresh_Money_Decimal;
        /// <summary>
        /// 电子秤码表中数量保留的小数位数
        /// </summary>
        public int Fresh_SendScales_SpecialPrice;
        /// <summary>
        /// 13位电子秤半条码 0: 全条码,2：半条码
        /// </summary>
        public string Fresh_13ScalesCode_Flag;
        /// <summary>
        /// 18位电子秤半条码 0: 全条码,2：半条码
        /// </summary>
        public string Fresh_18ScalesCode_Flag;
        /// <summary>
        /// 18位码价格生成方式 0：不产生,1：促销价,2：原价
        /// </summary>
        public int ScaleCode_18_CodePrice_Flag;
        /// <summary>
        /// 条码秤商品称重时零售金额偏差在｛0.1-0.9｝的计量方式 0：按条码计量(不做四舍五入等其它金额和原名不变) 1：金额加0.1元代卖 2：金额减0.1元代卖
        /// </summary>
        public int Fresh_WeightOutCZ_Flag;
        /// <summary>
        /// 电子秤商品称重金额偏差的计量方式 0：不做四舍五入 1：四舍五入原则之金额加1分钱代卖 2：四舍五入原则之数量变成1千克1千克 3：四舍五入原则之金额加1分钱代卖
        /// </summary>
        public int Fresh_QuantityChange_Flag;
        /// <summary>
        /// 最小金额限制 0：按条码计量 1：四舍五入原则之金额加1分钱代卖 2：数量变成1千克1千克 3：四舍五入原则之金额加1分钱代卖 4：按条码计量
        /// </summary>
        public int Fresh_QuantityAccurate_Flag;
        /// <summary>
        /// 电子秤管理-称重商品是否弹出称重提示：0：关闭
        /// </summary>
        public int Fresh_NeedWeighing_Flag;


        #endregion
        #region 自定义属性
        /// <summary>
        /// 商品自定义字段
        /// </summary>
        public List<CustomProperty> ItemCustomProperty { get; set; }
        /// <summary>
        /// 分店自定义字段
        /// </summary>
        public List<CustomProperty> BranchCustomProperty { get; set; }
        #endregion
    }
}
