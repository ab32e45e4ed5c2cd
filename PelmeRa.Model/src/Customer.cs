using System;
using System.Collections.Generic;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 客户信息基本信息表
    /// </summary>
    [Desc("客户档案")]
    [Table("Customer")]
    [Join("Dict:SettleFlag", "e", "e.Id = a.SettleFlag")]
    [Join("Operator", "salesman", "salesman.Id=a.SalesMan")]
    [Join("Operator", "oper", "oper.Id=a.OperId")]
    [Join("Operator", "Moper", "Moper.Id=a.ModifyOper")]
    [Join("CustomerRegion", "z", "z.Id=a.CustomerRegionId")]
    [Join("CustomerTrade", "t", "t.Id=a.CustomerTradeId")]
    [Join("Branch", "branch", "branch.Id = a.BranchId")]
    [Join("BranchRegion", "branchRegion", "branchRegion.Id = branch.BranchRegion")]
    [Join("BranchCls", "branchCls", "branchCls.Id = branch.BranchClsId")]
    [Join("CustomerGrade", "aa", "a.GradeId = aa.Id")]
    [OrderBy(" a.OperDate desc ")]
    public class Customer : Entity
    {

        /// <summary>
        /// 客户编号
        /// </summary>
        [PK]
        [Desc("客户编码")]
        public string Id { get; set; }
        /// <summary>
        /// 客户名
        /// </summary>
        [Title]
        [Desc("客户名称")]
        public string Name { get; set; }
        /// <summary>
        /// 客户区域
        /// </summary>
        [Desc("客户区域")]
        public string CustomerRegionId { get; set; }
        /// <summary>
        /// 区域
        /// </summary>
        [Desc("区域\t")]
        [Derive("z.Name")]
        public string CustomerRegionName { get; set; }
        /// <summary>
        /// 客户特性
        /// </summary>
        [Desc("客户特性")]
        public string CustomerTradeId { get; set; }
        /// <summary>
        /// 特性
        /// </summary>
        [Desc("特性")]
        [Derive("t.Name")]
        public string CustomerTradeName { get; set; }
        /// <summary>
        /// 客户状态
        /// </summary>
        [Desc("状态")]
        public bool Status { get; set; }
        /// <summary>
        /// 助记码
        /// </summary>
        [Desc("助记码")]
        public string MnemonicCode { get; set; }
        /// <summary>
        /// 客户地址
        /// </summary>
        [Desc("地址")]
        public string Addr { get; set; }
        /// <summary>
        /// 客户的业务员
        /// </summary>
        [Desc("业务员")]
        public string SalesMan { get; set; }
        /// <summary>
        /// 客户的业务员
        /// </summary>
        [Desc("业务员")]
        [Derive("salesman.Name")]
        public string SalesManName { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        [Desc("联系人")]
        public string Linkman { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        [Desc("联系电话")]
        public string Tel { get; set; }
        /// <summary>
        /// 传真
        /// </summary>
        [Desc("传真")]
        public string Fax { get; set; }
        /// <summary>
        /// 邮编
        /// </summary>
        [Desc("邮编")]
        public string Zip { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        [Desc("手机号码")]
        public string Mobile { get; set; }
        /// <summary>
        /// 电子信箱
        /// </summary>
        [Desc("Email")]
        public string Email { get; set; }
        /// <summary>
        /// 加盟商属性
        /// </summary>
        [Desc("加盟商属性")]
        [CharBool]
        public bool LeagueFlag { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        [Desc("结算方式")]
        public string SettleFlag { get; set; }
        /// <summary>
        /// 结算方式名
        /// </summary>
        [Derive("e.Name")]
        [Desc("结算方式")]
        public string SettleFlagName { get; set; }
        /// <summary>
        /// 结算日
        /// </summary>
        [Desc("结算天数")]
        public int SettleDays { get; set; }
        /// <summary>
        /// 结账周期
        /// </summary>
        [Desc("结账周期")]
        public int SettlePeriod { get; set; }
        /// <summary>
        /// 信用额度
        /// </summary>
        [Desc("信用额度")]
        public double CreditLine { get; set; }
        /// <summary>
        /// 开户行
        /// </summary>
        [Desc("开户行")]
        public string Bank { get; set; }
        /// <summary>
        /// 户名
        /// </summary>
        [Desc("账号")]
        public string AccountNo { get; set; }
        /// <summary>
        /// 税务登记号
        /// </summary>
        [Desc("税务登记号")]
        public string TaxNo { get; set; }
        /// <summary>
        /// 营业执照
        /// </summary>
        [Desc("营业执照号")]
        public string BusinessLicenseNo { get; set; }
        /// <summary>
        /// 现金行
        /// </summary>
        [Desc("现金开户行")]
        public string CashBank { get; set; }
        /// <summary>
        /// 现金行开户人
        /// </summary>
        [Desc("开户人")]
        public string CashBankHolder { get; set; }
        /// <summary>
        /// 现金行账号
        /// </summary>
        [Desc("现金行账号")]
        public string CashBankAcctNo { get; set; }
        /// <summary>
        /// 部门编码
        /// </summary>
        [Desc("创建机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        [Desc("创建机构名称")]
        [Derive("branch.Name")]
        public string BranchName { get; set; }
        /// <summary>
        /// 区域编码
        /// </summary>
        [Desc("机构区域编码")]
        [Derive("branchRegion.Id")]
        public string BranchRegionId { get; set; }
        /// <summary>
        /// 区域名称
        /// </summary>
        [Desc("机构区域名称")]
        [Derive("branchRegion.Name")]
        public string BranchRegionName { get; set; }
        /// <summary>
        /// 类别编码
        /// </summary>
        [Desc("机构类别编码")]
        [Derive("branchCls.Id")]
        public string BranchClsId { get; set; }
        /// <summary>
        /// 类别名称
        /// </summary>
        [Desc("机构类别名称")]
        [Derive("branchCls.Name")]
        public string BranchClsName { get; set; }
        /// <summary>
        /// 等级编码
        /// </summary>
        [Desc("等级编码")]
        public string GradeId { get; set; }
        /// <summary>
        /// 等级名称
        /// </summary>
        [Derive("aa.Name")]
        [Desc("等级名称")]
        public string GradeName { get; set; }
        /// <summary>
        /// 制单人编码
        /// </summary>
        [Desc("创建人")]
        public string OperId { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("创建人")]
        [Derive("oper.Name")]
        public string OperName { get; set; }
        /// <summary>
        /// 建档时间
        /// </summary>
        [Desc("创建日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 修改人编码
        /// </summary>
        [Desc("修改人")]
        public string ModifyOper { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        [Desc("修改人")]
        [Derive("Moper.Name")]
        public string ModifyOperName { get; set; }
        /// <summary>
        /// 修改日期
        /// </summary>
        [Desc("修改日期")]
        public DateTime ModifyDate { get; set; }

        /// <summary>
        /// 其它1
        /// </summary>
        [Desc("其它1")]
        public string Other1 { get; set; }
        /// <summary>
        /// 其它2
        /// </summary>
        [Desc("其它2")]
        public string Other2 { get; set; }
        /// <summary>
        /// 其它3
        /// </summary>
        [Desc("其它3")]
        public string Other3 { get; set; }
        /// <summary>
        /// 数字1
        /// </summary>
        [Desc("数字1")]
        public double Num1 { get; set; }
        /// <summary>
        /// 数字2
        /// </summary>
        [Desc("数字2")]
        public double Num2 { get; set; }
        /// <summary>
        /// 数字3
        /// </summary>
        [Desc("数字3")]
        public double Num3 { get; set; }
        /// <summary>
        /// 地址1
        /// </summary>
        [Desc("地址1")]
        public string Addr1 { get; set; }
        /// <summary>
        /// 联系电话1
        /// </summary>
        [Desc("联系电话1")]
        public string Tel1 { get; set; }
        /// <summary>
        /// 接收短信标志
        /// </summary>
        [Desc("是否接收短信")]
        [CharBool]
        public bool AcceptMessageFlag { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// Derive("''") makes the query select an empty string literal for this column, so it never
        /// reads a real StatusText column from the Customer table. The displayed text is worked out
        /// in code from Status instead, which means sorting or filtering on this column at database
        /// level sees only the empty literal.
        /// </summary>
        [Derive("''")]
        [Desc("客户状态")]
        public string StatusText
        {
            // The getter turns the bool Status into a display word. Because Status is a
            // non-nullable bool, it always holds true or false, so one of the two words below is
            // returned whenever the converted text is non-empty.
            get 
            {
                // The string check runs before the branch on Status. If BaseUtil.VarToStr turns
                // the bool into null or an empty string, an empty string is returned instead of a
                // status word. With a plain bool that conversion normally yields text, so in
                // practice the two branches below decide the result.
                if (string.IsNullOrEmpty(BaseUtil.VarToStr(Status)))
                {
                    return string.Empty;
                }

                // True gives "使用" (in use) and false gives "不使用" (not in use). For example, a
                // customer loaded with Status = true shows "使用" in lists that bind to this
                // property.
                if (Status)
                {
                    return "使用";                    
                }
                else
                {
                    return "不使用";                    
                }
                
            }

            // The setter is left empty so that the mapper or a binder can assign a value without
            // error. Any assigned value is thrown away, and the getter always recomputes from
            // Status. To change what shows here, set Status, not StatusText.
            set
            {
                
            }
        }
        /// <summary>
        /// Calc marks this list as not mapped to a Customer column, so it is not read from or
        /// written to the Customer table with the other fields. It must be filled by whatever code
        /// loads custom properties, and stays null until then.
        /// </summary>
        [Calc]
        public List<CustomProperty> CustomerProData { get; set; }
    }
}
