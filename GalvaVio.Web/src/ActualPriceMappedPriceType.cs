/*
 * Enumerates price kinds as numeric codes 0 to 5, giving codes 0 to 4 both English and Chinese
 * names.
 */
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

		// 调用方（PelmeRa.Web 的适配器、报表列生成）按中文名取用同一组值；进价为另一类价格
		无 = None,
		成本价 = CostPrice,
		零售价 = SalesPrice,
		配送价 = DeliveryPrice,
		供应商 = SupplierName,
		/// <summary>
		/// Code 5 is named only here, so converting 5 to text always yields this Chinese name.
		/// </summary>
		进价 = 5,
	}
}
