/*
 * Declares three enums whose members carry explicit integer values; any code that casts these
 * enums to or from int depends on those numbers.
 */
namespace PelmeRa.Web
{
    public enum CopyType
    {
        Row = 0,
        Col = 1,
        Not = 2,
        SpecProfit = 3,
        Dynamic = 4,
        SpecVipCountry = 5,
        RealCol = 6
    }

    public enum EnvType
    {
        Prod = 0,
        Trial = 1,
        Demo = 2
    }

    public enum ProductType
    {
        Standard = 0,
        Cosmetic = 1,
        LeisureFood = 2,
        MaternalAndChild = 3,
        ConvenientStore = 4
    }
}
