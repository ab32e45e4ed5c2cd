/*
 * Request holder for an item lookup tied to a sheet: operator, branches, supplier or customer,
 * item id and an actual quantity.
 */
namespace PelmeRa.Model
{
    /// <summary>
    /// It has no logic and no paging fields, and ActualQty is its only non-string member,
    /// defaulting to 0.
    /// </summary>
    public class GetItemParams
    {
        // 单据类型
        public string SheetType { get; set; }     
             
        // 操作员编码
        public string OperId { get; set; }
        
        // 操作员机构
        public string OperBranchId { get; set; }
        
        // 机构
        public string BranchId { get; set; }
        
        // 往来供应商编码
        public string SupplierId { get; set; }
        
        // 往来客户编码
        public string CustomerId { get; set; }
        
        //调入机构编码
        public string DestBranchId { get; set; }

        // 数据选项
        public string OptionId { get; set; }        
        
        // 商品编号
        public string ItemId { get; set; }
        
        // 实提数量
        public double ActualQty { get; set; }

        // 消息参数
        public string Message { get; set; }
    }
}
