namespace PelmeRa.Model
{
    /// <summary>
    /// 机构属性 (Branch.Property, lookup list "Property"). A franchise store (8) hangs under its
    /// franchisee (6); the pages compare Property with the number as text.
    /// </summary>
    public enum BranchPropety
    {
        加盟商 = 6,
        加盟店 = 8
    }
}
