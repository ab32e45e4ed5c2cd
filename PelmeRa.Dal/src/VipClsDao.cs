/*
 * Reads and updates member class (VipCls) rows and the rows tied to them through the Context
 * inherited from BaseDao. The methods are independent of one another. The Set methods write one
 * class chosen by its Id. The Reset methods clear the same columns on every row matched by a
 * caller-supplied condition. Before writing, string-typed model fields pass through
 * Convert.ToString, while numeric fields go into parameters unchanged.
 */
using PelmeRa.Model;
using LanteTec.Dal;
using System;
using System.Collections.Generic;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Linq;

namespace PelmeRa.Dal
{
	public class VipClsDao : BaseDao
	{
        /// <summary>
        /// 通过会员级别的Guid取得名称
        /// </summary>
        public string GetVipClsNames(string vipClsIds)
        {
            // The input is a ';'-separated list of class Ids. A trailing separator yields an extra
            // empty-string id, which is still bound as a parameter.
            string[] ids = vipClsIds.Split(';');
            List<string> names = new List<string>();
            List<SqlParameter> parameters = new List<SqlParameter>();
            for (int i = 0; i < ids.Length; i++)
            {
                // Each id gets its own numbered placeholder, so "A;B" becomes "in(@Id0,@Id1)" with
                // two bound parameters, and no value is spliced into the SQL text.
                names.Add("@Id" + i);
                parameters.Add(new SqlParameter("@Id" + i, ids[i]));
            }
            // FOR XML PATH('') joins every matched row into one scalar string, each trimmed name
            // followed by ';', for example "Gold;Silver;". With no ORDER BY, the names do not
            // follow the input order, and ids with no matching row simply add nothing.
            string sql = "select rtrim(Name)+';' from VipCls where Id in(" + string.Join(",", names) + ") for xml path('')";
            return BaseUtil.VarToStr(Context.GetScalar(sql, parameters.ToArray()));
        }
        /// <summary>
        /// 删除会员级别折扣及赠品表
        /// </summary>
        public void DeleteVipClsDiscountAndGifts(string VipclsId)
        {
            // Both deletes run in one batch and share the single @VipClsId parameter. They clear
            // the class's discount rows and its paid gift rows together; a null id is bound as an
            // empty string.
            Context.Execute("delete FROM dbo.VipClsDiscount  WHERE VipClsId =@VipClsId; delete from PaidVipSendGift where VipClsId=@VipClsId;", new SqlParameter[] { new SqlParameter("@VipClsId", VipclsId ?? "") });
        }
        /// <summary>
        /// 重置会员级别消费赠送赠品
        /// </summary>
        public void ResetGiftAmtToVipcls(string strWhere)
        {
            // The caller's text is appended after "where 1=1", so it must start with a conjunction
            // such as " and Id='x'". An empty string resets every class: rule type '0', empty
            // full/give values and a percentage of 0.
            Context.Execute(" UPDATE dbo.VipCls SET GiftAmtRuleType='0', GiftAmtRuleFull = '',GiftAmtRuleGive='',GiftAmtRulePct = 0 where 1=1 " + strWhere);
        }
        /// <summary>
        /// 设置会员级别消费赠送赠品
        /// </summary>
        public void SetGiftAmtToVipcls(VipCls model)
        {
            string sql = @" UPDATE dbo.VipCls SET GiftAmtRuleType=@GiftAmtRuleType, GiftAmtRuleFull = @GiftAmtRuleFull,GiftAmtRuleGive=@GiftAmtRuleGive,GiftAmtRulePct = @GiftAmtRulePct where Id= @Id ";
            // Convert.ToString on an object returns an empty string for null, so missing string
            // fields are stored as '' rather than NULL. GiftAmtRulePct is bound with its own
            // numeric value.
            Context.Execute(sql, new SqlParameter[]
            {
                new SqlParameter("@Id", Convert.ToString((object)model.Id)),
                new SqlParameter("@GiftAmtRuleType", Convert.ToString((object)model.GiftAmtRuleType)),
                new SqlParameter("@GiftAmtRuleFull", Convert.ToString((object)model.GiftAmtRuleFull)),
                new SqlParameter("@GiftAmtRuleGive", Convert.ToString((object)model.GiftAmtRuleGive)),
                new SqlParameter("@GiftAmtRulePct", model.GiftAmtRulePct)
            });
        }

        /// <summary>
        /// 保存会员级别升降级数据
        /// </summary>
        public void SetUpDownToVipcls(VipCls model)
        {
            // Stores the upgrade target and thresholds (HigherId, amount, single-purchase amount,
            // integral and the month windows) together with the downgrade target, amount, month
            // window and data type in one statement for the row with this Id.
            string sql = @" UPDATE dbo.VipCls SET  HigherId = @HigherId,LimitConsAmt=@LimitConsAmt,DownVipClsId = @DownVipClsId,DownAmount=@DownAmount,OneLimitConsAmt=@OneLimitConsAmt,LimitConsIntegral=@LimitConsIntegral,RecentAmtUpMonth=@RecentAmtUpMonth,RecentIntegralUpMonth=@RecentIntegralUpMonth,RecentDownMonth=@RecentDownMonth,DownDataType=@DownDataType where Id= @Id ";
            Context.Execute(sql, new SqlParameter[]
            {
                new SqlParameter("@Id", Convert.ToString((object)model.Id)),
                new SqlParameter("@HigherId", Convert.ToString((object)model.HigherId)),
                new SqlParameter("@LimitConsAmt", model.LimitConsAmt),
                new SqlParameter("@DownVipClsId", Convert.ToString((object)model.DownVipClsId)),
                new SqlParameter("@DownAmount", model.DownAmount),
                new SqlParameter("@OneLimitConsAmt", model.OneLimitConsAmt),
                new SqlParameter("@LimitConsIntegral", model.LimitConsIntegral),
                new SqlParameter("@RecentAmtUpMonth", model.RecentAmtUpMonth),
                new SqlParameter("@RecentIntegralUpMonth", model.RecentIntegralUpMonth),
                new SqlParameter("@RecentDownMonth", model.RecentDownMonth),
                new SqlParameter("@DownDataType", Convert.ToString((object)model.DownDataType))
            });
        }

        /// <summary>
        /// 设置会员级别折扣标志
        /// </summary>
        public void SetVipclsDiscount(VipCls model)
        {
            // Only DiscountType changes here; ResetVipclsDiscount sets the same column back to '0'
            // across many rows.
            string sql = @" UPDATE dbo.VipCls SET DiscountType=@DiscountType where Id= @Id ";
            Context.Execute(sql, new SqlParameter[]
            {
                new SqlParameter("@Id", Convert.ToString((object)model.Id)),
                new SqlParameter("@DiscountType", Convert.ToString((object)model.DiscountType))
            });
        }
        /// <summary>
        /// 重置会员级别折扣标志
        /// </summary>
        public void ResetVipclsDiscount(string strWhere)
        {
            // The same "where 1=1" pattern as ResetGiftAmtToVipcls applies: the appended condition
            // narrows the rows, and an empty string sets DiscountType '0' on every class.
            Context.Execute(" UPDATE dbo.VipCls SET DiscountType='0' where 1=1 " + strWhere);
        }


	}
}
