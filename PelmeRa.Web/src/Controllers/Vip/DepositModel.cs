/*
 * Plain data holder for one VipId's deposit figures, with no logic of its own.
 */
namespace PelmeRa.Web.Controllers.Vip
{
    public class DepositModel
    {
        public decimal DepositAmt { get; set; }
        public decimal PresentAmt { get; set; }
        public string VipId {get;set;}

        /// <summary>
        /// Typed double, unlike the decimal amounts above; nothing here converts between them.
        /// </summary>
        public double pageActualAmt { get; set; }

        public double pagePresentAmt { get; set; }
    }

}
