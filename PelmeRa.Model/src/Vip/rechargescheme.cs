using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    /// <summary>
    /// 充值套餐信息表
    /// </summary>
    [Desc("充值套餐")]
    [Table("RechargeScheme")]
    [JoinTables(@"  left join SysSheetTemplate z on z.SheetType = a.Type
                    left join VipCls g on g.Id = a.VipClsId 
                    left join Operator b on b.Id = a.OperId  ")]

    [OrderBy(@" a.OperDate desc ")]
    public class RechargeScheme : Entity
    {
        #region 属性

        /// <summary>
        /// 套餐编码
        /// </summary>
        [PK]
        [Desc("套餐编码")]
        public string Id { get; set; }

        /// <summary>
        /// 套餐名称
        /// </summary>
        [Desc("套餐名称")]
        public string Name { get; set; }

        /// <summary>
        /// 单据类型1=充值 2=退款
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }

        /// <summary>
        /// 单据类型名称
        /// </summary>
        [Desc("单据类型")]
        [Derive(@"z.SheetName")]
        public string TypeName { get; set; }

        /// <summary>
        /// 会员类别
        /// </summary>
        [Desc("会员类别")]
        public string VipClsId { get; set; }

        /// <summary>
        /// 会员类别名称
        /// </summary>
        [Desc("类别名称")]
        [Derive(@"g.Name")]
        public string VipClsName { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        [Desc("充值金额")]
        public double RechargeAmt { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        [Desc("赠送金额")]
        public double PresentAmt { get; set; }

        /// <summary>
        /// 会员充值有效期
        /// </summary>
        [Desc("有效期")]
        public Int32 Validate { get; set; }

        /// <summary>
        /// 限期 
        /// </summary>
        [Desc("限期有效期")]
        [Derive(" 0 ")]
        public Int32 ValidateXQ { get; set; }

        /// <summary>
        /// 计次
        /// </summary>
        [Desc("计次有效期")]
        [Derive(" 0 ")]
        public Int32 ValidateJC { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }

        /// <summary>
        /// 制单人名称
        /// </summary>
        [Desc("制单人")]
        [Derive(@"b.Name")]
        public string OperName { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// 机构ID
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        /// <summary>
        /// 备注信息
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 会员限充次数
        /// </summary>
        [Desc("会员限充次数")]
        public int LimitTimes { get; set; }

        /// <summary>
        /// 信息
        /// </summary>
        [Desc("消息通知")]
        public string SendWay { get; set; }

        /// <summary>
        /// 礼券数量
        /// </summary>
        [Desc("礼券数量")]
        public int PresentGifts { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        [Desc("礼券消息模板")]
        public string MessageTemplate { get; set; }

        /// <summary>
        /// 赠送类型
        /// </summary>
        [Desc("赠送类型")]
        public string PresentType { get; set; }

        /// <summary>
        /// 赠送积分
        /// </summary>
        [Desc("赠送积分")]
        public double PresentIntegral { get; set; }

        /// <summary>
        /// 卡类型
        /// </summary>
        [Desc("充值类型")]
        public string VipClsCardFlag { get; set; }


        /// <summary>
        /// 套餐状态名称
        /// </summary>
        [Desc("套餐状态名称")]
        [Derive(@"(case isnull(a.SchemeStatus,'0') 
                  when '0' then '正常'
                  when '1' then '正常'
                  when '2' then '已终止' end)")]
        public string SchemeStatusName { get; set; }


        /// <summary>
        /// 套餐状态
        /// </summary>
        [Desc("套餐状态")]
        public string SchemeStatus { get; set; }

        #endregion
       #region 子表
        /// <summary>
        /// 充值套餐明细资料
        /// </summary>
        [OneToMany("SheetId")]
        public List<RechargeSchemeEntry> Details
        {
            // Children are matched on RechargeSchemeEntry.SheetId. That entity carries a filter of
            // RechargeType='0', so only rows of that type load here.
            get { return GetChildren<RechargeSchemeEntry>("Details"); }
        }

        /// <summary>
        /// 充值套餐附赠的礼券资料
        /// </summary>
        [OneToMany("SchemeId")]
        public List<RechargeSchemeGift> Gifts
        {
            // Gift voucher rows are matched on RechargeSchemeGift.SchemeId against this scheme's
            // Id. GiftNumber on each row is the count of vouchers of that class.
            get { return GetChildren<RechargeSchemeGift>("Gifts"); }
        }
        /// <summary>
        /// 充值套餐限额品类品牌
        /// </summary>
        [OneToMany("RechargeSchemeId")]
        public List<RechargeAmountLimit> PresentAmtLimits
        {
            // Limit rows are matched on RechargeSchemeId. Their KeyValueName comes from the brand
            // table when KeyType is '2' and from the category table when it is '3'. Any other
            // KeyType is read as a single item. The flags ItemLimitFlag, ItemBrandLimitFlag and
            // ItemClsLimitFlag are read as on when greater than zero.
            get { return GetChildren<RechargeAmountLimit>("PresentAmtLimits"); }
        }
        #endregion
        #region 计赠
        /// <summary>
        /// 分期
        /// </summary>
        [Desc("启用分期")]
        [CharBool]
        public bool IsStaging { get; set; }

        /// <summary>
        /// 期数
        /// </summary>
        [Desc("期数")]
        public int Staging { get; set; }

        /// <summary>
        /// 限定
        /// </summary>
        [Desc("启用限定")]
        [CharBool]
        public bool Islimit { get; set; }

        /// <summary>
        /// 单品限定标识
        /// </summary>
        [Desc("限定单品")]
        public int ItemLimitFlag { get; set; }

        /// <summary>
        /// 单品标识
        /// </summary>
        [Derive("case when a.ItemLimitFlag>0 then '1' else '0' end ")]
        [CharBool]
        public bool ItemChk { get; set; }

        /// <summary>
        /// 品牌限定标识
        /// </summary>
        [Desc("限定品牌")]
        public int ItemBrandLimitFlag { get; set; }

        /// <summary>
        /// 品牌标识
        /// </summary>
        [Derive("case when a.ItemBrandLimitFlag>0 then '1' else '0' end ")]
        [CharBool]
        public bool ItemBrandChk { get; set; }

        /// <summary>
        /// 类别限定标识
        /// </summary>
        [Desc("限定类别")]
        public int ItemClsLimitFlag { get; set; }

        /// <summary>
        /// 类别标识
        /// </summary>
        [Derive("case when a.ItemClsLimitFlag>0 then '1' else '0' end ")]
        [CharBool]
        public bool ItemClsChk { get; set; }

        /// <summary>
        /// 礼券是否启用标识
        /// </summary>
        [Desc("赠送礼券标识")]
        [CharBool]
        public bool GiftTicketFlag { get; set; }

        /// <summary>
        /// 积分计赠方式
        /// </summary>
        [Desc("积分计赠方式")]
        public string IntegralType { get; set; }

        /// <summary>
        /// 是否赠送金额
        /// </summary>
        [Desc("赠送金额标识")]
        [CharBool]
        public bool CashFlag { get; set; }

        /// <summary>
        /// 是否赠送积分
        /// </summary>
        [Desc("赠送积分标识")]
        [CharBool]
        public bool IntegralFlag { get; set; }

        /// <summary>
        /// 是否赠送商品
        /// </summary>
        [Desc("赠送商品标识")]
        public string ItemFlag { get; set; }

        /// <summary>
        /// 是否赠送 限期服务和计次服务 普通储值
        /// </summary>
        [Desc("普通储值送计次/限期")]
        [CharBool]
        public bool IsGeneralSendJCorXq { get; set; }
        #endregion
    }
}
