/*
 * Maps a multiple-integral rule of type Type. It holds a date range, a daily BeginTime to EndTime
 * window, weekday and month-day selections and the multiplier IntegralMulti, scoped to a member
 * class and a branch. Times, day selections and the multiplier are all held as strings rather than
 * as typed values.
 */
namespace PelmeRa.Model.Vip
{
    using System;
    using LanteTec.Model;
    
    
    [Desc("多倍积分规则")]
    [Table("VipMultipleIntegral")]
    public class VipMultipleIntegral : Entity
    {
        
        /// <summary>
        /// A new rule starts with both times set to "00:00", so BeginTime and EndTime are not null
        /// on a freshly built object. BeginDate and EndDate keep DateTime's default value until
        /// set.
        /// </summary>
        public VipMultipleIntegral()
        {
            this.BeginTime = "00:00";
            this.EndTime = "00:00";
        }
        
        [PK()]
        [Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }
        
        [Desc("多倍积分类型")]
        public string Type
        {
            get;
            set;
        }
        
        [Desc("开始时间")]
        public string BeginTime
        {
            get;
            set;
        }
        
        [Desc("结束时间")]
        public string EndTime
        {
            get;
            set;
        }
        
        [Desc("开始日期")]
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
        
        [Desc("周几")]
        public string WeekdayStr
        {
            get;
            set;
        }
        
        [Desc("几号")]
        public string Monthday
        {
            get;
            set;
        }
        
        [Desc("积分倍数")]
        public string IntegralMulti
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
        
        [Desc("门店ID")]
        public string BranchId
        {
            get;
            set;
        }
    }
}
