/*
 * Maps the fresh-goods discount code sheet to table FreshDiscountCode, joining only Operator for
 * the maker's name; unlike the other sheets here it carries no UserFilter and no stage join. Two
 * text fields are derived in C# from single-character codes, each splitting '0' from every other
 * value. DiscountState is a SQL CASE: unapproved or not yet begun gives '0', running between
 * DBeginDate and DEndDate gives '1', otherwise '2'. Lines are FreshDiscountCodeEntry rows linked
 * by SheetId, each carrying an item and an item class with their names.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 生鲜折扣码
    /// </summary>
    [Desc("生鲜折扣码")]
    [Table("FreshDiscountCode")]
    [JoinTables(@" 
                   left join Operator c on c.Id = a.OperId ")]
    public class FreshDiscountCode : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        [PK]
        public string Id { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }
 
        /// <summary>
        /// 制单人
        /// </summary>
        [Derive("c.Name")]
        public string OperName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }


        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }

 
        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }





        /// <summary>
        /// 重复使用
        /// </summary>
        [Desc("重复使用")]
        [CharBool]
        public bool ReuseFlag { get; set; }

        /// <summary>
        /// 折上折
        /// </summary>
        [Desc("折上折")]
        [CharBool]
        public bool DiscountFlag { get; set; }



        /// <summary>
        /// 0 所有机构 1 个别
        /// </summary>
        [Desc("0 所有机构 1 个别")]
        public string BranchFlag { get; set; }


        [Calc]
        public string BranchFlagText
        {
            get
            {
                // Only the exact string '0' reads as all branches; null, empty or any other code
                // reads as specified branches, so a row with no BranchFlag set shows '指定机构'.
                if (this.BranchFlag == "0") return "所有机构";
                else return "指定机构";

            }
        }
        /// <summary>
        /// 适用机构
        /// </summary>
        [Desc("适用机构")]
        public string BranchId { get; set; }


        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Calc]
        public string BranchName { get; set; }

       

        /// <summary>
        /// 折扣类型
        /// </summary>
        [Desc("折扣类型")]
        public string DiscountType { get; set; }

        [Calc]
        public string DiscountName
        {
            get
            {
                // Same two-way split: '0' gives '按类别' and every other value, null included, gives
                // '按商品'.
                if (DiscountType == "0") return "按类别";
                else return "按商品";
            }
        }
        /// <summary>
        /// 折扣状态
        /// </summary>
        [Desc("折扣状态")]
        [Derive(@"CASE when (ApproveFlag='0' or DBeginDate>getDate()) then '0' else case when DBeginDate<getDate() and DEndDate> getDate() then '1' else '2' end  end ")]
        public string DiscountState { get; set; }

        /// <summary>
        /// 折扣码
        /// </summary>
        [Desc("折扣码")]
        public string DiscountCode { get; set; }

        /// <summary>
        /// 折扣开始时间
        /// </summary>
        [Desc("折扣开始时间")]
        public DateTime DBeginDate { get; set; }

        /// <summary>
        /// 折扣结束时间
        /// </summary>
        [Desc("折扣结束时间")]
        public DateTime DEndDate { get; set; }


        /// <summary>
        /// 折扣数
        /// </summary>
        [Desc("折扣数")]
        public double DiscountValue { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }




        [Calc]
        public string SuperGrantFlag { get; set; }

        /// <summary>
        /// 生鲜折扣码子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<FreshDiscountCodeEntry> Details
        {
            // Uses the same key literal as the setter below; keep the two identical.
            get
            {
                return GetChildren<FreshDiscountCodeEntry>("Details");
            }
            set
            {
                SetChildren("Details", value);
            }
        }
    }
}
