using System;

namespace JalnoVo
{
	/// <summary>
	/// Same fields as EvtatixGetErpInfo, but custTypeId is a string and the shop-type and terminal
	/// fields are absent.
	/// </summary>
	[Serializable]
	public class InitErpInfoResult
	{
		public string custId { get; set; }
		public string custTypeId { get; set; }
		public string erpVersion { get; set; }
		public string erpProductType { get; set; }
		public string merchantID { get; set; }
		public string erpMerchantDesc { get; set; }
		public string erpShopId { get; set; }
		public string erpShopDesc { get; set; }
		public string posId { get; set; }
	}
}
