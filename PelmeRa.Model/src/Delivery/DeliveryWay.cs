/*
 * Maps delivery routes and their stops: DeliveryWayEntry rows share the route's Id, list one
 * branch each by Sequence, and join in route and branch names.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Delivery
{
    [Desc("配送路线"), Table("DeliveryWay")]
    public class DeliveryWay : Entity
    {
        [PK, Desc("线路编码")]
        public string Id { get; set; }
        [Desc("线路名称")]
        public string Name { get; set; }
        /// <summary>
        /// BranchIds and BranchNames have no column or join behind them, and nothing in these
        /// classes sets them.
        /// </summary>
        [Desc("途径机构"), Calc]
        public string BranchIds { get; set; }
        [Desc("途径机构名称"), Calc]
        public string BranchNames { get; set; }
    }

    [Desc("配送路线字表"), Table("DeliveryWayEntry")]
    [JoinTables(@" left join Branch c on c.Id = a.BranchId 
                   left join DeliveryWay b on b.Id = a.Id")]
    public class DeliveryWayEntry : Entity
    {
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        [Desc("线路编码")]
        public string Id { get; set; }
        [Desc("线路名称"), Derive("b.Name")]
        public string Name { get; set; }
        [Desc("序号")]
        public int Sequence { get; set; }
        [Desc("机构")]
        public string BranchId { get; set; }
        [Desc("机构"), Derive("c.Name")]
        public string BranchName { get; set; }
    }
}
