/*
 * Response returning a sheet id and coupon information, both as strings.
 */
using System;

namespace ElleRio.Api
{
     public class InsertCouponRetailResponse
     {
         public String SheetId { get; set; }
         public string CouponInfos { get; set; }
     }
}
