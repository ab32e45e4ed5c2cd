/*
 * Maps an operator record to the Operator table, alias a, and takes display names from the left
 * joins whose aliases b to i are declared in the JoinTables text. Each Derive property reads one
 * of those aliases, so an alias renamed in the join text must also be renamed in its Derive
 * string. Calc properties such as IdName, RoleName and Details have no join or derive expression,
 * and nothing in this class sets them. OperatorBranchGrant pairs an operator code with a branch
 * code.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using ZalvoRa.Core;


namespace PelmeRa.Model
{
    /// <summary>
    /// 用户信息
    /// </summary>
    [DescAttribute("用户信息")]
    [TableAttribute("Operator")]
    [JoinTables(@" left join Branch b on b.Id = a.BranchId  
                   left join Dict:OpratorStatus d on d.Id = a.Status
                   left join Department e on e.Id = a.DepartmentId
                   left join BranchRegion f on f.Id = b.BranchRegion
                   left join BranchCls g on g.Id = b.BranchClsId
                   left join Branch h on h.Id=a.AuthBelongBranchId
                   left join Branch i on i.Id=a.GrantBranch ")]
    public class Operator : Entity
    {
        /// <summary>
        /// 编码
        /// </summary>
        [PK]
        [DescAttribute("用户编码")]
        public string Id { get; set; }

        [DescAttribute("姓名")]
        public string Name { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Calc()]
        [DescAttribute("用户")]
        public string IdName { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [DescAttribute("状态")]
        public string Status { get; set; }

        /// <summary>
        /// 状态类型
        /// </summary>
        [DescAttribute("状态")]
        [Derive("d.Name")]
        public string StatusName { get; set; }


        /// <summary>
        /// 所属机构
        /// </summary>
        [DescAttribute("所属机构")]
        public string BranchId { get; set; }

        /// <summary>
        /// Reads b.Name, which is the operator's own branch from the first Branch join. Branch is
        /// joined again as h and i for the two authorisation branches, so each alias stands for a
        /// different branch row.
        /// </summary>
        [Derive("b.Name")]
        [DescAttribute("所属机构名称")]
        public string BranchName { get; set; }

        /// <summary>
        /// RoleId has no description attribute. RoleName below is a Calc value with no join, so
        /// nothing here derives it from RoleId.
        /// </summary>
        public string RoleId { get; set; }

        [Calc()]
        [DescAttribute("角色名称")]
        public string RoleName { get; set; }

        /// <summary>
        /// Region and class codes are not stored on the operator. Aliases f and g are joined
        /// through b.BranchRegion and b.BranchClsId, so they describe the operator's branch and
        /// come back null when BranchId matches no branch.
        /// </summary>
        [DescAttribute("所属机构区域编码")]
        [Derive("f.Id")]
        public string BranchRegionId { get; set; }

        [Derive("f.Name")]
        [DescAttribute("所属机构区域名称")]
        public string BranchRegionName { get; set; }

        [DescAttribute("所属机构类别编码")]
        [Derive("g.Id")]
        public string BranchClsId { get; set; }

        [Derive("g.Name")]
        [DescAttribute("所属机构类别名称")]
        public string BranchClsName { get; set; }

        [DescAttribute("所属部门")]
        public string DepartmentId { get; set; }

        [DescAttribute("所属部门名称")]
        [Derive("e.Name")]
        public string DepartmentName { get; set; }

        [DescAttribute("口令")]
        public string Password { get; set; }

        [DescAttribute("职务")]
        public string Caption { get; set; }

        [DescAttribute("联系电话")]
        public string Tel { get; set; }

        [DescAttribute("手机号码")]
        public string Mobile { get; set; }

        [DescAttribute("家庭住址")]
        public string Addr { get; set; }

        [DescAttribute("操作员标识")]
        [CharBool()]
        public Boolean OperatorFlag { get; set; }

        [DescAttribute("业务员标识")]
        [CharBool()]
        public Boolean SalesmanFlag { get; set; }

        [DescAttribute("收银员标识")]
        [CharBool()]
        public Boolean CashierFlag { get; set; }

        [DescAttribute("拣货员标识")]
        [CharBool()]
        public Boolean PickerFlag { get; set; }

        /// <summary>
        /// These are three separate data-permission flags: all stores, own branch with subordinate
        /// stores, and listed stores. Nothing in this class keeps them exclusive, so more than one
        /// can be true at once.
        /// </summary>
        [DescAttribute("所有门店数据权限")]
        [CharBool()]
        public Boolean SuperGrantFlag { get; set; }

        [DescAttribute("本机构及下属门店")]
        [CharBool()]
        public Boolean SubordinateGrantFlag { get; set; }

        [DescAttribute("指定门店数据权限")]
        [CharBool()]
        public Boolean ParticularGrantFlag { get; set; }

        [DescAttribute("授权机构")]
        public string GrantBranch { get; set; }

        /// <summary>
        /// Shares its description with AuthBelongBranchName but reads i.Name, the Branch row joined
        /// on GrantBranch. AuthBelongBranchName reads h.Name, reached through AuthBelongBranchId.
        /// </summary>
        [DescAttribute("授权归属机构名称")]
        [Derive("i.Name")]
        public string GrantBranchName { get; set; }

        [DescAttribute("备注")]
        public string Memo { get; set; }


        [DescAttribute("收银员权限")]
        public string CashierGrant { get; set; }

        /// <summary>
        /// The rates and amount limits from here down are plain doubles. No setter checks sign or
        /// range, so a negative or out-of-range value is stored as given.
        /// </summary>
        [DescAttribute("提成比例")]
        public double CommissionRate { get; set; }
    
        [DescAttribute("收银员折扣范围")]
        public double DiscountRate { get; set; }
   
        [DescAttribute("最高可折让金额")]
        public double DiscountAmt { get; set; }
   
        [DescAttribute("最高可折让比例")]
        public double SheetDiscountAmtRate { get; set; }
 
        [DescAttribute("整单让价权限")]
        [CharBool()]
        public Boolean DiscountAmtFlag { get; set; }

        [DescAttribute("屏蔽成本价")]
        [CharBool()]
        public Boolean HideCostPriceFlag { get; set; }

        [DescAttribute("屏蔽业务单价")]
        [CharBool()]
        public Boolean HideActualPriceFlag { get; set; }

        [DescAttribute("屏蔽批发价")]
        [CharBool()]
        public Boolean HideSalesPriceFlag { get; set; }

        [DescAttribute("屏蔽配送价")]
        [CharBool()]
        public Boolean HideDeliveryPriceFlag { get; set; }

        /// <summary>
        /// Stored as a String rather than a CharBool Boolean. AuthOperEnabled compares its text
        /// with "0".
        /// </summary>
        [DescAttribute("是否校验MAC地址标志")]
        public String RequireValidateMacAddr { get; set; }

        [DescAttribute("授权业务员")]
        public string GrantSaleMans { get; set; }

        /// <summary>
        /// GrantSaleMans is a single string. This name is a Calc value with no join, so nothing
        /// here builds it from the codes.
        /// </summary>
        [Calc()]
        [DescAttribute("授权业务员名称")]
        public string GrantSaleMansName { get; set; }

        [DescAttribute("查看所有业务员")]
        [CharBool()]
        public bool BrowserAllSaleMansFlag { get; set; }

        [DescAttribute("查看所有商品类别")]
        [CharBool()]
        public Boolean GrantItemClsFlag { get; set; }

        [DescAttribute("查看所有供应商")]
        [CharBool()]
        public Boolean GrantSupplierFlag { get; set; }

        [DescAttribute("授权归属机构ID")]
        public string AuthBelongBranchId { get; set; }

        [DescAttribute("授权归属机构名称")]
        [Derive("h.Name")]
        public string AuthBelongBranchName { get; set; }

        [DescAttribute("授权备注")]
        public string AuthMemo { get; set; }

        [DescAttribute("是否可以修改采购进价")]
        [CharBool()]
        public Boolean PurchasePriceFlag { get; set; }

        [DescAttribute("后台采购收货可以修改进价")]
        [CharBool()]
        public bool HbPurchasePriceFlag { get; set; }

        [DescAttribute("控制采购进价调高比例")]
        [CharBool()]
        public Boolean PurchasePriceRaiseRateFlag { get; set; }

        [DescAttribute("采购进价调高比例")]
        public double PurchasePriceRaiseRate { get; set; }

        [DescAttribute("控制批发业务调低比例")]
        [CharBool()]
        public Boolean SalesPriceLowerRateFlag { get; set; }

        [DescAttribute("批发业务调低比例")]
        public double SalesPriceLowerRate { get; set; }

        [DescAttribute("是否首次登录")]
        [CharBool()]
        public Boolean IsFirstLoginFlag { get; set; }

        /// <summary>
        /// Read-only and worked out on each get. It is true only when BaseUtil.VarToStr turns
        /// RequireValidateMacAddr into exactly "0", so "1" or any other text gives false.
        /// </summary>
        [Calc()]
        [DescAttribute("授权启用状态")]
        public bool AuthOperEnabled
        {
            get
            {
                return (BaseUtil.VarToStr(RequireValidateMacAddr)=="0");
            }
        }

        /// <summary>
        /// A non-nullable DateTime, so an Operator created without setting it holds
        /// DateTime.MinValue.
        /// </summary>
        [DescAttribute("上次修改密码日期")]
        public System.DateTime LastModifyPwdDate { get; set; }

        [DescAttribute("享钱支付退款密码")]
        public string EvtatixReturnPwd { get; set; }

        [DescAttribute("微信唯一标识")]
        public string WeixinId { get; set; }

        [DescAttribute("微信图片")]
        public string WeixinPhoto { get; set; }

        [DescAttribute("微信提醒")]
        [CharBool()]
        public Boolean RemindersFlag { get; set; }

        /// <summary>
        /// Unlike RetailM's child lists, this one has no OneToMany key and is an ordinary settable
        /// property.
        /// </summary>
        [Calc()]
        [DescAttribute("配送门店受理权限")]
        public List<Branch> Details { get; set; }

        /// <summary>
        /// GrantItemCls and GrantSupplier share their descriptions with the GrantItemClsFlag and
        /// GrantSupplierFlag booleans. They are separate Calc strings, and nothing in this class
        /// links them to those flags.
        /// </summary>
        [Calc()]
        [DescAttribute("查看所有商品类别")]
        public string GrantItemCls { get; set; }

        [Calc()]
        [DescAttribute("查看所有供应商")]
        public string GrantSupplier { get; set; }
    }

    /// <summary>
    /// Holds one operator-to-branch code pair. Unlike Operator it has no TableAttribute, and only
    /// OperId is marked PK, so BranchId is not part of the declared key.
    /// </summary>
    public class OperatorBranchGrant : Entity
    {
        /// <summary>
        /// ID
        /// </summary>
        [PK]
        [DescAttribute("用户编码")]
        public string OperId { get; set; }
        [DescAttribute("机构编码")]
        public string BranchId { get; set; }
    }
}
