/*
 * Maps a counted, time-limited consumption allowance for member VipId and item ItemId. It holds a
 * total, used and remaining counter together with a BeginDate and an EndDate. The member name,
 * member class name and item name come from joined tables.
 */
namespace PelmeRa.Model.Vip
{
    using System;
    using LanteTec.Model;
    
    
    /// <summary>
    /// These are inner joins. A row is dropped from query results when its VipId, the member's
    /// VipClsId or its ItemId has no match in Vip, VipCls or Item.
    /// </summary>
    [Desc("计次限期卡消费")]
    [Table("VipConsumeItem")]
    [JoinTables("  inner join Vip  on a.VipId=Vip.Id\r\n" +
        "                    inner join VipCls on Vip.VipClsId=VipCls.Id \r\n" +
        "                    inner join Item  on a.ItemId=Item.Id ")]
    public class VipConsumeItem : Entity
    {
        
        /// <summary>
        /// FlowId is a string here and is read explicitly as a.FlowId, the main table's column.
        /// </summary>
        [PK()]
        [Desc("流水号")]
        [Derive("a.FlowId")]
        public string FlowId
        {
            get;
            set;
        }
        
        [Desc("会员卡号")]
        public string VipId
        {
            get;
            set;
        }
        
        [Desc("会员名称")]
        [Derive("Vip.Name")]
        public string VipName
        {
            get;
            set;
        }
        
        [Desc("会员类型")]
        [Derive("VipCls.Name")]
        public string VipClsName
        {
            get;
            set;
        }
        
        [Desc("消费项目")]
        public string ItemId
        {
            get;
            set;
        }
        
        [Desc("消费项目名称")]
        [Derive("Item.Name")]
        public string ItemIdName
        {
            get;
            set;
        }
        
        /// <summary>
        /// TotalCounter, UsedCounter and RemainCounter are stored independently, and this class
        /// derives none of them from the others.
        /// </summary>
        [Desc("限定消费次数")]
        public int TotalCounter
        {
            get;
            set;
        }
        
        [Desc("已消费次数")]
        public int UsedCounter
        {
            get;
            set;
        }
        
        [Desc("剩余消费次数")]
        public int RemainCounter
        {
            get;
            set;
        }
        
        [Desc("起始日期")]
        public System.DateTime BeginDate
        {
            get;
            set;
        }
        
        [Desc("结束日期")]
        public System.DateTime EndDate
        {
            get;
            set;
        }
    }
}
