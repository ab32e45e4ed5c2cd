using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 采购订单 业务逻辑
    /// </summary>
    public partial class PurchaseOrderBiz : EntityBiz<PurchaseOrderBiz, PurchaseOrder> { }

    /// <summary>
    /// 进货验收单 业务逻辑
    /// </summary>
    public partial class ReceivingNoteBiz : EntityBiz<ReceivingNoteBiz, ReceivingNote> { }

    /// <summary>
    /// 供应商退货单 业务逻辑
    /// </summary>
    public partial class ReturningBiz : EntityBiz<ReturningBiz, Returning> { }

    /// <summary>
    /// 销售订单 业务逻辑
    /// </summary>
    public partial class SalesOrderBiz : EntityBiz<SalesOrderBiz, SalesOrder> { }

    /// <summary>
    /// 销售单 业务逻辑
    /// </summary>
    public partial class SalesTicketBiz : EntityBiz<SalesTicketBiz, SalesTicket> { }

    /// <summary>
    /// 销售退货申请单 业务逻辑
    /// </summary>
    public partial class SalesPreReturningBiz : EntityBiz<SalesPreReturningBiz, SalesPreReturning> { }

    /// <summary>
    /// 配送退货单 业务逻辑
    /// </summary>
    public partial class DeliveryReturningBiz : EntityBiz<DeliveryReturningBiz, DeliveryReturning> { }

    /// <summary>
    /// 盘点忽略商品 业务逻辑
    /// </summary>
    public class StocktakingNeglectBiz : EntityBiz<StocktakingNeglectBiz, StocktakingNeglect> { }

    /// <summary>
    /// 自定义报表配置 业务逻辑
    /// </summary>
    public class ReportConfigBiz : EntityBiz<ReportConfigBiz, ReportConfig> { }

    /// <summary>
    /// 会员储值流水 业务逻辑
    /// </summary>
    public partial class VipCashFlowBiz : EntityBiz<VipCashFlowBiz, VipCashFlow> { }
}
