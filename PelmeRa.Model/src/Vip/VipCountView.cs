/*
 * Shapes member dashboard results. VipOverViewData holds headline figures, their comparison rates
 * and four ranking lists, and VipDataAnalysis holds three pie series. Small row classes each carry
 * one ranked branch, one ranked member or one pie slice. All members are public fields, and the
 * figures in the overview and the ranks are kept as text.
 */
using System.Collections.Generic;
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    /// <summary>
    /// 会员概况数据
    /// </summary>
    public class VipOverViewData
    {
        /// <summary>
        /// Every figure starts as "0", so a field never filled still reads as zero text rather than
        /// null.
        /// </summary>
        public string RechargeAmt = "0"; //充值金额
        public string RetailAmt = "0";   //销售金额
        public string RetailNum = "0";   //销售单数
        public string CustomerActualPrice = "0";  //会员客单价
        public string NewVipNum = "0";   //新增会员数
        public string RechargeAmtCompareRate = "0"; //充值金额比较率
        public string RetailAmtCompareRate = "0";   //销售金额比较率
        public string RetailNumCompareRate = "0";   //销售单数比较率
        public string CustomerActualPriceCompareRate = "0";  //会员客单价比较率
        public string NewVipNumCompareRate = "0";   //新增会员数比较率
        /// <summary>
        /// Each ranking list starts empty, not null, so callers can add rows directly. The b_ lists
        /// rank branches and the v_ lists rank members.
        /// </summary>
        public List<BranchRetailAmtRank> b_retailRank = new List<BranchRetailAmtRank>();
        public List<BranchRechargeAmtRank> b_rechargeRank = new List<BranchRechargeAmtRank>();
        public List<VipRetailAmtRank> v_retailRank = new List<VipRetailAmtRank>();
        public List<VipRechargeAmtRank> v_rechargeRank = new List<VipRechargeAmtRank>();
    }

    /// <summary>
    /// 机构金额销售排行
    /// </summary>
    public class BranchRetailAmtRank
    {
        /// <summary>
        /// Rank row fields are all strings, including the amount.
        /// </summary>
        public string FlowId;
        public string BranchName;
        public string RetailAmt;
    }
    /// <summary>
    /// 机构充值排行
    /// </summary>
    public class BranchRechargeAmtRank
    {
        public string FlowId;
        public string BranchName;
        public string RechargeAmt;
    }
    /// <summary>
    /// 会员销售排行
    /// </summary>
    public class VipRetailAmtRank
    {
        public string FlowId;
        public string VipName;
        public string RetailAmt;
    }
    /// <summary>
    /// 会员充值排行
    /// </summary>
    public class VipRechargeAmtRank
    {
        public string FlowId;
        public string VipName;
        public string RechargeAmt;
    }
    
    /// <summary>
    /// 会员统计数据
    /// </summary>
    public class VipDataAnalysis
    {
        /// <summary>
        /// Each series starts as an empty list and holds slices for buying power, grade and
        /// activity.
        /// </summary>
        public List<PieData> vipBuyPower = new List<PieData>();
        public List<PieData> vipGrade = new List<PieData>();
        public List<PieData> vipActivity = new List<PieData>();
    }
    public class PieData {
        public string name;
        /// <summary>
        /// Slice value as a double, unlike the text amounts in the rank rows.
        /// </summary>
        public double y;
    }
    public class BarData {
        public int x;
        
    }

}
