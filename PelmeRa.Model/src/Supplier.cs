/*
 * Holds one supplier master record: contact, banking, tax, settlement terms and audit fields. Each
 * *Name property is filled from one of the joins declared on the class, and listings are ordered
 * by Id ascending. Attachments hang off the supplier through FileDetails.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using PelmeRa.Model.SysManagement;

namespace PelmeRa.Model
{
    /// <summary>
    ///供应商档案
    /// </summary>
    [Desc("供应商档案")]
    [Table("Supplier")]
    [Join("Operator", "salesman", "a.SalesMan = salesman.Id")]
    [Join("Operator", "oper", "a.OperId = oper.Id")]
    [Join("Operator", "Moper", "a.ModifyOper = Moper.Id")]
    [Join("Dict:SaleWay", "b", "b.Id = a.SellWay")]
    [Join("Dict:SettleFlag", "e", "e.Id = a.SettleFlag")]
    [Join("SupplierRegion", "c", "c.Id = a.SupplierRegionId")]
    [Join("Branch", "d", "d.Id = a.SettleBranchId")]
    [Join("Branch", "branch", "branch.Id = a.BranchId")]
    [Join("BranchRegion", "branchRegion", "branchRegion.Id =branch.BranchRegion")]
    [Join("BranchCls", "branchCls", "branchCls.Id =branch.BranchClsId")]
    [Join("Dict:SupplierStatus", "f", "f.Id = a.Status")]
    [OrderBy(" a.Id asc ")]
    public class Supplier : Entity
    {
        [PK]
        [Desc("编码\t")]
        public string Id { get; set; }

        /// <summary>
        /// One of two Title-marked properties, along with Mobile.
        /// </summary>
        [Title]
        [Desc("名称\t")]
        public string Name { get; set; }

        [Desc("区域\t")]
        public string SupplierRegionId { get; set; }

        [Derive("c.Name")]
        [Desc("区域\t")]
        public string SupplierRegionName { get; set; }

        [Desc("经营方式")]
        public string SellWay { get; set; }

        /// <summary>
        /// Decodes SellWay through the SaleWay dictionary (alias b); the property name differs from
        /// the column it decodes.
        /// </summary>
        [Derive("b.Name")]
        [Desc("经营方式")]
        public string SaleWayName { get; set; }

        [Desc("状态")]
        public string Status { get; set; }

        [Derive("f.Name")]
        [Desc("状态")]
        public string StatusName { get; set; }

        [Desc("助记码")]
        public string MnemonicCode { get; set; }

        [Desc("业务员")]
        public string SalesMan { get; set; }
        /// <summary>
        /// Operator is joined three times under separate aliases (salesman, oper, Moper), so the
        /// salesman, creator and last modifier each resolve to their own name.
        /// </summary>
        [Derive("salesman.Name")]
        [Desc("业务员")]
        public string SalesManName { get; set; }

        [Desc("采购周期")]
        public int PurchasePeriod { get; set; }

        [Desc("送货天数")]
        public int DeliverDays { get; set; }

        [Desc("联系人")]
        public string Linkman { get; set; }

        [Desc("地址")]
        public string Addr { get; set; }

        [Desc("邮编")]
        public string Zip { get; set; }

        [Desc("电子邮件")]
        public string Email { get; set; }

        [Desc("联系电话")]
        public string Tel { get; set; }

        [Title]
        [Desc("手机号码")]
        public string Mobile { get; set; }

        [Desc("传真\t")]
        public string Fax { get; set; }

        [Desc("开户行")]
        public string Bank { get; set; }

        [Desc("账号")]
        public string AccountNo { get; set; }

        [Desc("税务登记号")]
        public string TaxNo { get; set; }

        [Desc("营业执照号")]
        public string BusinessLicenseNo { get; set; }

        [Desc("现金行名称")]
        public string CashBank { get; set; }

        [Desc("现金行开户人")]
        public string CashBankHolder { get; set; }

        [Desc("现金行账号")]
        public string CashBankAcctNo { get; set; }
        
        [Desc("结算方式\t")]
        public string SettleFlag { get; set; }

        /// <summary>
        /// Decoded from the SettleFlag dictionary join, alias e.
        /// </summary>
        [Derive("e.Name")]
        [Desc("结算方式\t")]
        public string SettleFlagName { get; set; }

        [Desc("结账天数\t")]
        public int SettleDays { get; set; }

        [Desc("结算位置")]
        public string SettleBranchId { get; set; }

        /// <summary>
        /// Branch is joined twice: alias d for the settlement branch and alias branch for the
        /// creating branch.
        /// </summary>
        [Derive("d.Name")]
        [Desc("结算位置")]
        public string SettleBranchName { get; set; }

        /// <summary>
        /// A separate int from SettleDays; the class keeps the two independent and checks neither
        /// range.
        /// </summary>
        [Desc("结账日")]
        public int SettleDay { get; set; }

        [Desc("信用额度")]
        public double CreditLine { get; set; }


        [Desc("创建机构编码")]
        public string BranchId { get; set; }

        [Desc("创建机构名称")]
        [Derive("branch.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// The region and class joins go through the branch alias, not the supplier row. If
        /// BranchId matches no branch, all four creating-branch fields come back null.
        /// </summary>
        [Desc("创建机构区域编码")]
        [Derive("branchRegion.Id")]
        public string BranchRegion { get; set; }

        [Desc("创建机构区域名称")]
        [Derive("branchRegion.Name")]
        public string BranchRegionName { get; set; }

        [Desc("创建机构类别编码")]
        [Derive("branchCls.Id")]
        public string BranchClsId { get; set; }

        [Desc("创建机构类别名称")]
        [Derive("branchCls.Name")]
        public string BranchClsName { get; set; }

        [Desc("创建人")]
        public string OperId { get; set; }

        [Derive("oper.Name")]
        [Desc("创建人")]
        public string OperName { get; set; }

        [Desc("创建日期")]
        public DateTime OperDate { get; set; }

        [Desc("修改人")]
        public string ModifyOper { get; set; }
        [Derive("Moper.Name")]
        [Desc("修改人")]
        public string ModifyOperName { get; set; }

        [Desc("修改日期")]
        public DateTime ModifyDate { get; set; }

        /// <summary>
        /// Other1 to Other3, Num1 to Num3, Addr1 and Tel1 are spare columns with no joins or logic
        /// attached here.
        /// </summary>
        [Desc("其它1")]
        public string Other1 { get; set; }

        [Desc("其它2")]
        public string Other2 { get; set; }

        [Desc("其它3")]
        public string Other3 { get; set; }

        [Desc("数字1")]
        public double Num1 { get; set; }

        [Desc("数字2")]
        public double Num2 { get; set; }

        [Desc("数字3")]
        public double Num3 { get; set; }

        [Desc("地址1")]
        public string Addr1 { get; set; }

        [Desc("联系电话1")]
        public string Tel1 { get; set; }

        [Desc("直配标志")]
        [CharBool]
        public bool DistributionFlag { get; set; }

        [Desc("联营扣点")]
        public double PoolRate { get; set; }

        /// <summary>
        /// CustomerProData and SupplierBranchRelationBranchIds are Calc-marked and get no value
        /// from any join declared here.
        /// </summary>
        [Calc]
        public string CustomerProData { get; set; }

        /// <summary>
        /// Attachment rows, linked through their SheetId column. The getter and setter share the
        /// key "FileDetails".
        /// </summary>
        [OneToMany("SheetId")]
        public List<SysAttachment> FileDetails
        {
            get { return GetChildren<SysAttachment>("FileDetails"); }
            set { SetChildren("FileDetails", value); }
        }

        [Desc("供应商关联机构表编码")]
        [Calc]
        public string SupplierBranchRelationBranchIds { get; set; }
    }
}
