namespace GalvaVio.Web
{
	/// <summary>
	/// 实际价格对应的价格类型
	/// </summary>
	public enum ActualPriceMappedPriceType
	{
		None = 0,
		CostPrice = 1,
		SalesPrice = 2,
		DeliveryPrice = 3,
		SupplierName = 4,
	}
}
