/*
 * Maps a recharge scheme plan sheet: a RechargeSchemePlan header and its RechargeSchemePlanEntry
 * lines, each line naming a scheme by SchemeId. The header stores codes such as Type, BranchFlag,
 * PromotionFlag, OperId and ApproveOper. Each matching ...Name property is read from a table
 * joined on that code, so display names are not stored. Entry rows are tied to the header through
 * their SheetId and are reached through Details. Header queries list the newest OperDate first.
 */
namespace PelmeRa.Model.Vip
{
    using System;
    using System.Collections.Generic;
    using LanteTec.Model;
    
    
    // Every join is a left join, so a header still loads when a code has no match; the joined
    // column is then NULL. Alias m is a multi-level approval subquery. It keeps flow steps whose
    // template has StatusFlag '1', whose SeqNum equals the sheet's StageId and whose SheetType
    // equals its Type. It is limited to one branch: OperBranchId itself, or that branch's ParentId
    // when its Property is '9'. For example, OperBranchId B01 with Property '9' and ParentId H00
    // matches templates bound to H00. If several flow rows match, the header row repeats once per
    // match.
    [Table("RechargeSchemePlan")]
    [OrderBy(" a.OperDate desc ")]
    [JoinTables("  left join SysSheetTemplate z on z.SheetType = a.Type\r\n" +
        "                    left join Dict:BranchFlag e on e.Id = a.BranchFlag \r\n" +
        "                    left join Operator b on b.Id = a.OperId \r\n" +
        "                    left join Operator f on f.Id = a.ApproveOper \r\n" +
        "                    left join Dict:VipFlag d on d.Id = a.PromotionFlag\r\n" +
        "                    left join (\r\n" +
        "                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag" +
        " \r\n" +
        "                                  from MultipleApproveFlow mf \r\n" +
        "                       left outer join MultipleApproveTemplate mt on mf.TemplateI" +
        "d = mt.ID\r\n" +
        "                       left outer join MultipleApproveBranch mb on mb.TemplateId" +
        " = mt.ID \r\n" +
        "                              ) m on m.StatusFlag = \'1\' and m.SeqNum = a.StageId and m.SheetType = a.Type and m" +
        ".BranchId = ( \r\n" +
        "                                                                            " +
        "                                                select case when Property = \'9\' then ParentId else Id end \r\n" +
        "                                    " +
        "                                                                                          from Branch \r\n" +
        "                                               " +
        "                                                                              where Id = a.OperBranchId \r\n" +
        "                                      " +
        "                                                                                      )")]
    public class RechargeSchemePlan : Entity
    {
        
        [PK()]
        [Desc("单据编号")]
        public string Id
        {
            get;
            set;
        }
        
        [Desc("单据类型")]
        public string Type
        {
            get;
            set;
        }
        
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string TypeName
        {
            get;
            set;
        }
        
        [Desc("机构范围")]
        public string BranchFlag
        {
            get;
            set;
        }
        
        [Desc("机构范围")]
        [Derive("e.Name")]
        public string BranchFlagName
        {
            get;
            set;
        }
        
        [Desc("促销范围状态")]
        public string PromotionFlag
        {
            get;
            set;
        }
        
        // The name comes from the Dict:VipFlag join d, not from the Dict:BranchFlag join e that
        // BranchFlagName uses.
        [Desc("促销范围状态")]
        [Derive("d.Name")]
        public string PromotionFlagName
        {
            get;
            set;
        }
        
        [Desc("会员类别")]
        public string VipClsId
        {
            get;
            set;
        }
        
        // BranchId and effectFlag carry Calc rather than Derive, so neither reads a joined column.
        // The branch used by the approval join is OperBranchId, not this property.
        [Calc()]
        [Desc("机构编码")]
        public string BranchId
        {
            get;
            set;
        }
        
        [Desc("制单人")]
        public string OperId
        {
            get;
            set;
        }
        
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName
        {
            get;
            set;
        }
        
        [Desc("制单日期")]
        public System.DateTime OperDate
        {
            get;
            set;
        }
        
        [Desc("制单机构")]
        public string OperBranchId
        {
            get;
            set;
        }
        
        [Desc("审核人")]
        public string ApproveOper
        {
            get;
            set;
        }
        
        [Desc("审核人")]
        [Derive("f.Name")]
        public string ApproveOperName
        {
            get;
            set;
        }
        
        [Desc("审核日期")]
        public System.DateTime ApproveDate
        {
            get;
            set;
        }
        
        [CharBool()]
        [Desc("审核状态")]
        public bool ApproveFlag
        {
            get;
            set;
        }
        
        [Desc("备注")]
        public string Memo
        {
            get;
            set;
        }
        
        [Calc()]
        [Desc("单据状态")]
        public string effectFlag
        {
            get;
            set;
        }
        
        // The Derive expression is the SQL literal '', so every loaded row gets an empty string
        // here and no join supplies it.
        [Desc("单据状态")]
        [Derive(" \'\' ")]
        public string effectName
        {
            get;
            set;
        }
        
        // This property has a getter only. The list comes from GetChildren under the name
        // "Details", and OneToMany("SheetId") ties each RechargeSchemePlanEntry to this header by
        // its SheetId.
        [OneToMany("SheetId")]
        public List<RechargeSchemePlanEntry> Details
        {
            get
            {
                return this.GetChildren<RechargeSchemePlanEntry>("Details");
            }
        }
    }
    
    /// <summary>
    /// Plan entry rows. Most scheme figures are derived from RechargeScheme b rather than stored
    /// here. The join to RechargeSchemeEntry d matches on d.SheetId = a.SchemeId only. A scheme
    /// entry sheet with several rows therefore repeats this row once per match. The gift join keeps
    /// a single RechargeSchemeGifts row per scheme through the TOP 1 subquery, which has no ORDER
    /// BY, so which row is kept is not fixed.
    /// </summary>
    [Table("RechargeSchemePlanEntry")]
    [JoinTables(" left join RechargeScheme b on b.Id = a.SchemeId\r\n" +
        "                   left join RechargeSchemeEntry d on d.SheetId=a.SchemeId\r" +
        "\n" +
        "                     LEFT JOIN dbo.RechargeSchemeGifts c ON a.SchemeId = c.Sc" +
        "hemeId\r\n" +
        "                        AND c.FlowId = (SELECT TOP 1 FlowId FROM RechargeScheme" +
        "Gifts WHERE SchemeId = a.SchemeId)")]
    public class RechargeSchemePlanEntry : Entity
    {
        
        [PK()]
        [Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }
        
        [Desc("单据编码")]
        public string SheetId
        {
            get;
            set;
        }
        
        [Desc("序号")]
        public int Sequence
        {
            get;
            set;
        }
        
        /// <summary>
        /// SchemeId is the key for the b, c and d joins. A row whose SchemeId matches no
        /// RechargeScheme still loads, but every b-derived column is NULL.
        /// </summary>
        [Desc("方案编码")]
        public string SchemeId
        {
            get;
            set;
        }
        
        [Desc("方案名称")]
        [Derive("b.Name")]
        public string SchemeName
        {
            get;
            set;
        }
        
        /// <summary>
        /// This value is read from the scheme b, so it can differ from the header's stored
        /// VipClsId; nothing in these classes ties the two together.
        /// </summary>
        [Desc("会员类别")]
        [Derive("b.VipClsId")]
        public string VipClsId
        {
            get;
            set;
        }
        
        [Desc("充值金额")]
        [Derive("b.RechargeAmt")]
        public double RechargeAmt
        {
            get;
            set;
        }
        
        [Desc("有效期")]
        [Derive("b.Validate")]
        public string Validate
        {
            get;
            set;
        }
        
        /// <summary>
        /// BeginDate and EndDate carry no Derive, so they are stored on the entry itself, unlike
        /// the scheme figures around them.
        /// </summary>
        [Desc("方案开始日期")]
        public System.DateTime BeginDate
        {
            get;
            set;
        }
        
        [Desc("方案结束日期")]
        public System.DateTime EndDate
        {
            get;
            set;
        }
        
        /// <summary>
        /// ItemId and UseCounter come from the scheme entry join d. UseCounter is read into a
        /// string, not a number.
        /// </summary>
        [Desc("商品编码")]
        [Derive("d.ItemId")]
        public string ItemId
        {
            get;
            set;
        }
        
        [Desc("服务次数")]
        [Derive("d.UseCounter")]
        public string UseCounter
        {
            get;
            set;
        }
        
        /// <summary>
        /// Here ApproveFlag is a plain string, whereas the header's ApproveFlag is a bool marked
        /// CharBool.
        /// </summary>
        [Desc("审核标志")]
        public string ApproveFlag
        {
            get;
            set;
        }
        
        /// <summary>
        /// The Gift... properties come from the one RechargeSchemeGifts row c chosen for the
        /// scheme. When the scheme has no gift row, these columns are NULL.
        /// </summary>
        [Desc("礼券类别编码")]
        [Derive("c.GiftTicketClsId")]
        public string GiftTicketClsId
        {
            get;
            set;
        }
        
        [Desc("礼券有效期标识")]
        [Derive("c.GiftValidPeriodFlag")]
        public string GiftValidPeriodFlag
        {
            get;
            set;
        }
        
        [Desc("礼券开始有效期")]
        [Derive("c.GiftBeginDate")]
        public System.DateTime GiftBeginDate
        {
            get;
            set;
        }
        
        [Desc("礼券结束有效期")]
        [Derive("c.GiftEndDate")]
        public System.DateTime GiftEndDate
        {
            get;
            set;
        }
        
        [Desc("礼券有效期开始天数")]
        [Derive("c.GiftBeginValidDays")]
        public int GiftBeginValidDays
        {
            get;
            set;
        }
        
        [Desc("礼券有效期天数")]
        [Derive("c.GiftValidDays")]
        public double GiftValidDays
        {
            get;
            set;
        }
        
        /// <summary>
        /// MessageTemplate is read from the scheme b, not from the gift row c, even though it sits
        /// among the gift settings.
        /// </summary>
        [Desc("礼券消息模板")]
        [Derive("b.MessageTemplate")]
        public string MessageTemplate
        {
            get;
            set;
        }
        
        [Desc("赠送积分")]
        [Derive("b.PresentIntegral")]
        public double PresentIntegral
        {
            get;
            set;
        }
        
        [Desc("赠送类型")]
        [Derive("b.PresentType")]
        public string PresentType
        {
            get;
            set;
        }
        
        [Desc("赠送金额")]
        [Derive("b.PresentAmt")]
        public double PresentAmt
        {
            get;
            set;
        }
        
        [Desc("卡类型")]
        [Derive("b.VipClsCardFlag")]
        public string VipClsCardFlag
        {
            get;
            set;
        }
    }
}
