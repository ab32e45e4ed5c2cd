/*
 * Maps a VipBaseIntegral rule row that pairs a consumption amount ConsAmt with an IntegralScore.
 * The rule is scoped by IntegralRangeType and IntegralRangeCode, a member class VipClsId and a
 * BranchId. No joins are declared, so these codes load without names.
 */
namespace PelmeRa.Model.Vip
{
    using LanteTec.Model;
    
    
    [Desc("类别积分规则")]
    [Table("VipBaseIntegral")]
    public class VipBaseIntegral : Entity
    {
        
        [PK()]
        [Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }
        
        public string IntegralRangeType
        {
            get;
            set;
        }
        
        public string IntegralRangeCode
        {
            get;
            set;
        }
        
        public double ConsAmt
        {
            get;
            set;
        }
        
        public double IntegralScore
        {
            get;
            set;
        }
        
        public string VipClsId
        {
            get;
            set;
        }
        
        public string BranchId
        {
            get;
            set;
        }
    }
}
