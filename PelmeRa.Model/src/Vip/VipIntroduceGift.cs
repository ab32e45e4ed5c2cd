/*
 * Maps a reward rule row. Its scope is set by BranchFlag with BranchId and by VipClsFlag with
 * VipClsId. The reward can combine cash SendAmt, GiftNumber tickets of GiftTicketClsId and
 * PresentIntegral points. Member class, gift ticket class and branch names come from left joins on
 * those codes.
 */
namespace PelmeRa.Model.Vip
{
    using System;
    using LanteTec.Model;
    
    
    [Desc("类别积分规则")]
    [Table("VipIntroduceGift")]
    [JoinTables(" left join VipCls b on a.VipClsId=b.Id\r\n" +
        "                   left join GiftTicketCls c on a.GiftTicketClsId=c.Id \r\n" +
        "                   left join Branch d on a.BranchId = d.Id")]
    public class VipIntroduceGift : Entity
    {
        
        [PK()]
        [Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }
        
        [Desc("类型")]
        public string Type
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
        
        [Desc("机构")]
        public string BranchId
        {
            get;
            set;
        }
        
        [Desc("会员类别范围")]
        public string VipClsFlag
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
        
        /// <summary>
        /// Unlike BranchName, this value is not conditioned on its scope flag, so it shows b.Name
        /// whenever VipClsId matches a class.
        /// </summary>
        [Desc("会员名称")]
        [Derive("b.Name ")]
        public string VipClsName
        {
            get;
            set;
        }
        
        /// <summary>
        /// BranchFlag '0' yields '' even when BranchId matches a branch; any other flag, including
        /// NULL, shows d.Name. For example, BranchFlag '0' with BranchId B01 shows ''.
        /// </summary>
        [Desc("机构名称")]
        [Derive("case when a.BranchFlag=\'0\' then \'\' \r\n" +
            "                    else d.Name end ")]
        public string BranchName
        {
            get;
            set;
        }
        
        [Desc("礼券名称")]
        [Derive("c.Name ")]
        public string GiftTicketClsName
        {
            get;
            set;
        }
        
        [Desc("返现")]
        public double SendAmt
        {
            get;
            set;
        }
        
        [Desc("礼券类别")]
        public string GiftTicketClsId
        {
            get;
            set;
        }
        
        [Desc("礼券张数")]
        public int GiftNumber
        {
            get;
            set;
        }
        
        [Desc("返积分")]
        public double PresentIntegral
        {
            get;
            set;
        }
    }
}
