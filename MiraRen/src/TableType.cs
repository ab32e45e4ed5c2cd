/*
 * Numbers five table kinds, with Cls at zero.
 */
namespace MiraRen
{
    public enum TableType
    {
        Cls = 0,
        Brand,
        Supplier,
        Unit,
        VipCls
    }
}
