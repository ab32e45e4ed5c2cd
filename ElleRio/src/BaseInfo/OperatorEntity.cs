/*
 * Describes an operator account for serialization: identity, store, login and contact details, and
 * a large set of permission flags and limits such as discount ceilings, price visibility, and
 * store, supplier, class and salesman grants. Each member is an independent public auto-property;
 * the class enforces no relation between a flag and its matching rate or list. Flags are strings
 * whose codes appear only in some member comments, and rates and amounts are doubles with no range
 * checks. Unset members keep CLR defaults, so a missing string is null and a missing rate is 0.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{    
    /// <summary>
    /// 操作员
    /// </summary>
    [DataContract]
    public class OperatorEntity
    {

        /// <summary>
        /// The key is named OperatorId here, while OperatorBranchGrantEntity refers to the operator
        /// as OperId.
        /// </summary>
        [DataMember]
        public string OperatorId
        {
            get;
            set;
        }

        /// <summary>
        /// Display name; no uniqueness or length check.
        /// </summary>
        [DataMember]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public string Status
        {
            get;
            set;
        }

        /// <summary>
        /// 所属门店编号
        /// </summary>
        [DataMember]
        public string BranchId
        {
            // Home store of the operator; per-store access rows are held separately in
            // OperatorBranchGrantEntity, keyed by OperId and BranchId.
            get;
            set;
        }

        /// <summary>
        /// 密码
        /// </summary>
        [DataMember]
        public string Password
        {
            get;
            set;
        }

        /// <summary>
        /// 所有特殊标志授权
        /// </summary>
        [DataMember]
        public string SuperGrantFlag
        {
            // The three grant flags are stored side by side, with no precedence expressed in code.
            get;
            set;
        }

        /// <summary>
        /// 设置标志授权
        /// </summary>
        [DataMember]
        public string SubordinateGrantFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 取消特殊标志授权
        /// </summary>
        [DataMember]
        public string ParticularGrantFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 出纳授权
        /// </summary>
        [DataMember]
        public string CashierGrant
        {
            // The cashier grant, CashierFlag and SalesmanFlag are separate strings; none is
            // derived from RoleId.
            get;
            set;
        }

        /// <summary>
        /// POS折扣比例
        /// </summary>
        [DataMember]
        public double DiscountRate
        {
            // No range or scale is enforced on the rate.
            get;
            set;
        }

        /// <summary>
        /// 功能 0-merge into同步商品信息 1-insert插入商品信息 2-update更新商品信息 3-delete删除商品信息
        /// </summary>
        [DataMember]
        public string Func
        {
            // An operation code of the same form as in the other synchronized contracts; nothing
            // restricts it to the four listed values.
            get;
            set;
        }

        /// <summary>
        /// 需要验证MAC地址
        /// </summary>
        [DataMember]
        public string RequireValidateMacAddr
        {
            // A string, not a bool; no set of values is defined here.
            get;
            set;
        }

        /// <summary>
        /// 角色ID
        /// </summary>
        [DataMember]
        public string RoleId
        {
            get;
            set;
        }

        /// <summary>
        /// POS最大折扣额
        /// </summary>
        [DataMember]
        public double DiscountAmt
        {
            // The amount ceiling is paired with DiscountAmtFlag below; setting one does not change
            // the other.
            get;
            set;
        }

        /// <summary>
        /// POS最大整单折扣额比例
        /// </summary>
        [DataMember]
        public double SheetDiscountAmtRate
        {
            // Kept separately from DiscountRate and DiscountAmt; the three limits are independent
            // values.
            get;
            set;
        }

        /// <summary>
        /// 最大折扣额标记
        /// </summary>
        [DataMember]
        public string DiscountAmtFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 收银员标志
        /// </summary>
        [DataMember]
        public string CashierFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 营业员标志
        /// </summary>
        [DataMember]
        public string SalesmanFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 手机号
        /// </summary>
        [DataMember]
        public string mobile
        {
            // The lower-case name is also the serialized member name, since no Name is given on
            // DataMember; contract member names are case-sensitive.
            get;
            set;
        }

        /// <summary>
        /// 限定单退货密码
        /// </summary>
        [DataMember]
        public string EvtatixReturnPwd
        {
            get;
            set;
        }

        /// <summary>
        /// 微信号
        /// </summary>
        [DataMember]
        public string WeixinId
        {
            get;
            set;
        }

        /// <summary>
        /// 微信头像
        /// </summary>
        [DataMember]
        public string WeixinPhoto
        {
            get;
            set;
        }

        /// <summary>
        /// 采购价授权
        /// </summary>
        [DataMember]
        public string PurchasePriceFlag
        {
            // PurchasePriceRaiseRateFlag and PurchasePriceRaiseRate follow as a separate flag and
            // rate; the rate is kept even when its flag is off.
            get;
            set;
        }

        /// <summary>
        /// 采购价提升比例授权
        /// </summary>
        [DataMember]
        public string PurchasePriceRaiseRateFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 采购价提价比例
        /// </summary>
        [DataMember]
        public double PurchasePriceRaiseRate
        {
            get;
            set;
        }

        /// <summary>
        /// 隐藏成本价授权
        /// </summary>
        [DataMember]
        public string HideCostPriceFlag
        {
            // Four hide flags cover cost, delivery, sales and actual price; HideActualPriceFlag
            // sits further down, not with the others.
            get;
            set;
        }

        /// <summary>
        /// 隐藏送货价授权
        /// </summary>
        [DataMember]
        public string HideDeliveryPriceFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 隐藏销售价授权
        /// </summary>
        [DataMember]
        public string HideSalesPriceFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 部门编号
        /// </summary>
        [DataMember]
        public string DepartmentId
        {
            get;
            set;
        }

        /// <summary>
        /// 职务
        /// </summary>
        [DataMember]
        public string Caption
        {
            get;
            set;
        }

        /// <summary>
        /// 电话
        /// </summary>
        [DataMember]
        public string Tel
        {
            get;
            set;
        }

        /// <summary>
        /// 家庭地址
        /// </summary>
        [DataMember]
        public string Addr
        {
            get;
            set;
        }

        /// <summary>
        /// 操作员标志 1-admin超级管理员 2-普通用户 3-限制授权
        /// </summary>
        [DataMember]
        public string OperatorFlag
        {
            // The codes listed in the comment are not enforced; any string is stored.
            get;
            set;
        }

        /// <summary>
        /// 授权查看的门店组 1-所有门店组 0-指定门店组
        /// </summary>
        [DataMember]
        public string GrantBranchGroup
        {
            // With 0, the chosen groups are not carried in this type; OperatorBranchGrantEntity is
            // the per-store grant row that is defined.
            get;
            set;
        }

        /// <summary>
        /// 1-所有门店 0-指定门店
        /// </summary>
        [DataMember]
        public string GrantBranch
        {
            get;
            set;
        }

        /// <summary>
        /// 隐藏实销售价授权
        /// </summary>
        [DataMember]
        public string HideActualPriceFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 启用标志
        /// </summary>
        [DataMember]
        public string UseFlag
        {
            // The enabled state is held apart from Status above; the class does not relate the
            // two.
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo
        {
            get;
            set;
        }

        /// <summary>
        /// 营业员授权
        /// </summary>
        [DataMember]
        public string GrantSaleMans
        {
            // A single string holding the grant list; no separator or parsing is defined in this
            // type.
            get;
            set;
        }

        /// <summary>
        /// 查看所有营业员标志 0-可查看所有营业员 1-只能查看授权列表中的营业员 如此时授权列表为空，默认只能查看其本人
        /// </summary>
        [DataMember]
        public string BrowserAllSaleMansFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 增加类型
        /// </summary>
        [DataMember]
        public string AddType
        {
            // No codes are defined for this string in the class.
            get;
            set;
        }

        /// <summary>
        /// 提成返点比例
        /// </summary>
        [DataMember]
        public double CommissionRate
        {
            // No range check; 0 is both the default and a valid stored rate.
            get;
            set;
        }

        /// <summary>
        /// 授权独立收银系统所属门店编号
        /// </summary>
        [DataMember]
        public string AuthBelongBranchId
        {
            // The id and name of the authorizing store are stored separately and are not
            // synchronized by the class.
            get;
            set;
        }

        /// <summary>
        /// 授权独立收银系统所属门店名称
        /// </summary>
        [DataMember]
        public string AuthBelongBranchName
        {
            get;
            set;
        }

        /// <summary>
        /// 授权备注
        /// </summary>
        [DataMember]
        public string AuthMemo
        {
            get;
            set;
        }

        /// <summary>
        /// 授权商品分类
        /// </summary>
        [DataMember]
        public string GrantItemClsFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 授权供应商
        /// </summary>
        [DataMember]
        public string GrantSupplierFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 授权首次登陆系统后需修改密码
        /// </summary>
        [DataMember]
        public string IsFirstLoginFlag
        {
            // Stored as a string flag; LastModifyPwdDate below is also a string, so no date
            // parsing or comparison happens here.
            get;
            set;
        }

        /// <summary>
        /// 上次修改密码日期
        /// </summary>
        [DataMember]
        public string LastModifyPwdDate
        {
            get;
            set;
        }

        /// <summary>
        /// 售价比零售价较低比例
        /// </summary>
        [DataMember]
        public double SalesPriceLowerRate
        {
            // The rate is kept beside SalesPriceLowerRateFlag; the flag does not gate reads of the
            // rate in this type.
            get;
            set;
        }

        /// <summary>
        /// 允许售价比零售价较低比例
        /// </summary>
        [DataMember]
        public string SalesPriceLowerRateFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 提醒标志
        /// </summary>
        [DataMember]
        public string RemindersFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 回写采购价
        /// </summary>
        [DataMember]
        public string HbPurchasePriceFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 下单拣货员是否授权
        /// </summary>
        [DataMember]
        public string PickerFlag
        {
            // As with the other flags, no allowed values are declared.
            get;
            set;
        }
    }
}
