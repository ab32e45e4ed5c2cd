/*
 * Holds one operator's identity, branch, password, role, and grant, discount and price-visibility
 * settings. Flags are strings, while rates and amounts are doubles. The object can copy itself,
 * and changes to the copy's properties do not touch the source.
 */
using System;

namespace JalnoVo
{
    public class Operator : ICloneable
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Status { get; set; }

        public string BranchId { get; set; }

        public string BranchName { get; set; }

        public string Password { get; set; }

        public string SuperGrantFlag { get; set; }

        public string SubordinateGrantFlag { get; set; }

        public string ParticularGrantFlag { get; set; }

        public string CashierGrant { get; set; }

        public double DiscountRate { get; set; }

        public string RequireValidateMacAddr { get; set; }

        public string RoleId { get; set; }

        public double DiscountAmt { get; set; }
        public double SheetDiscountAmtRate { get; set; }
        public string DiscountAmtFlag { get; set; }
        public string CashierFlag { get; set; }
        public string SalesmanFlag { get; set; }
        public string mobile { get; set; }
        public string EvtatixReturnPwd { get; set; }
        public string WeixinId { get; set; }
        public string WeixinPhoto { get; set; }
        public string PurchasePriceFlag { get; set; }
        public string PurchasePriceRaiseRateFlag { get; set; }
        public double PurchasePriceRaiseRate { get; set; }
        public string HideCostPriceFlag { get; set; }
        public string HideDeliveryPriceFlag { get; set; }
        public string HideSalesPriceFlag { get; set; }

        /// <summary>
        /// MemberwiseClone copies every backing field. All of them are strings or doubles, and
        /// strings are immutable, so this shallow copy gives an independent Operator. The return
        /// type is object, so callers must cast the result back to Operator.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
