/*
 * Holds a branch's id, name and purchase quantity, all as strings.
 */
namespace PelmeRa.Web.Controllers.Purchase
{
    public class BranchTemp
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string PurchaseQty { get; set; }
    }
}
