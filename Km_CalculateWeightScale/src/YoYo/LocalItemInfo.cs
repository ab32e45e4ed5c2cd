/*
 * One line of the local item file, in the comma-separated field order listed below; SalePrice and
 * Stock are doubles, and UnitName is the optional eighth field.
 */
namespace Km_CalculateWeightScale.YoYo
{
    /// <summary>
    /// 本地商品信息文件(yoyoiteminfo.txt)的一行：货号,自编码,品名,副品名,售价,类型,库存[,单位]
    /// </summary>
    public class LocalItemInfo
    {
        public string ItemNo { get; set; }
        public string ItemSubno { get; set; }
        public string ItemName { get; set; }
        public string ItemSubName { get; set; }
        public double SalePrice { get; set; }
        public int ItemType { get; set; }
        public double Stock { get; set; }
        public string UnitName { get; set; }
    }
}
