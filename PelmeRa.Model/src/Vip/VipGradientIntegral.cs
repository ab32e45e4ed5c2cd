/*
 * Maps an integral exchange gradient row: a usage lower limit PointLimit and a conversion value
 * Point, both doubles, keyed by FlowId and with no joins.
 */
namespace PelmeRa.Model.Vip
{
    using LanteTec.Model;
    
    
    [Desc("积分梯度兑换规则")]
    [Table("VipGradientIntegral")]
    public class VipGradientIntegral : Entity
    {
        
        [PK()]
        [Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }
        
        [Desc("积分折现率积分使用下限")]
        public double PointLimit
        {
            get;
            set;
        }
        
        [Desc("积分折现率换算关系")]
        public double Point
        {
            get;
            set;
        }
    }
}
