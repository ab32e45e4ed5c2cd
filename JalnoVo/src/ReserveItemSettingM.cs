/*
 * Holds an item's ID, branch, name, codes and retail price. Only RetailPrice is numeric; every
 * other property is a string.
 */
namespace JalnoVo
{
    public class ReserveItemSettingM
    {
        public string ItemId { get; set; }

        public string BranchId { get; set; }

        public string Name { get; set; }

        public string BarCode { get; set; }

        public string MnemonicCode { get; set; }

        public string SubName { get; set; }

        public double RetailPrice { get; set; }
    }
}
