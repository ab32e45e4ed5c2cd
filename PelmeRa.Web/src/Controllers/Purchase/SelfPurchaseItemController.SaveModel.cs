/*
 * Defines the data submitted when saving a self-purchase acceptance: one DeliveryItemZC header
 * plus a list of item detail rows. The controller part declared here adds no members of its own.
 */
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using System.Collections.Generic;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// 自采验收单提交
    /// </summary>
    public partial class SelfPurchaseItemController : TreePageController<DeliveryItemZC>
    {
    }

    public class SaveModel
    {
        public DeliveryItemZC entity { get; set; }
        /// <summary>
        /// Each entry describes one purchased item by its flow id, item id, barcode and name.
        /// </summary>
        public List<detailData> detail { get; set; }
    }

    public class detailData
    {
        public string FlowId { get; set; }
        public string ItemId { get; set; }
        public string Barcode { get; set; }
        public string ItemName { get; set; }

        /// <summary>
        /// The price is held as text like the other detail fields, so no numeric format is enforced
        /// at this level.
        /// </summary>
        public string PurchasePrice { get; set; }
    }
}
