/*
 * Registers where dictionary entries are stored and declares the dictionary types. Each
 * [DictTable] class has only the Id key and the Name inherited from DictTable, and it differs from
 * the others only by its class name.
 */
using LanteTec.Model;
namespace PelmeRa.Model
{
    public class PelmeRaEntityGlobal : EntityGlobal
    {
        /// <summary>
        /// Passes the source table name and the names of its type, code and name columns. Only
        /// these strings tie the mapping to the database, so they must match the real columns.
        /// </summary>
        public PelmeRaEntityGlobal()
        {
            SetDictSourceTable("DictTable", "DictType", "OptionId", "OptionName");
        }
    }

    [DictTable()]
    public class DictTable : Entity
    {
        /// <summary>
        /// The entry code. A join such as Operator's Dict:OpratorStatus d matches it against
        /// a.Status and then reads d.Name.
        /// </summary>
        [PK()]
        public string Id { get; set; }
        public string Name { get; set; }
    }

    [DictTable()]
    public class SheetType : DictTable
    {
    }

    [DictTable()]
    public class OrderStatus : DictTable
    {
    }

    [DictTable()]
    public class SaleWay : DictTable
    {
    }

    [DictTable()]
    public class PayWay : DictTable
    {
    }

    [DictTable()]
    public class SettleFlag : DictTable
    {
    }

    [DictTable()]
    public class SupplierStatus : DictTable
    {
    }

    [DictTable()]
    public class InOutFlag : DictTable
    {
    }

    /// <summary>
    /// Operator's join text uses this class name after Dict:. Renaming the class therefore needs
    /// the same change in that text.
    /// </summary>
    [DictTable()]
    public class OpratorStatus : DictTable
    {
    }

    [DictTable()]
    public class BranchFlag : DictTable
    {
    }

    [DictTable()]
    public class PromotionFlag : DictTable
    {
    }

    [DictTable()]
    public class PromotionType : DictTable
    {
    }

    [DictTable()]
    public class CommissionType : DictTable
    {
    }

    [DictTable()]
    public class PromotionWay : DictTable
    {
    }

    [DictTable()]
    public class Flag : DictTable
    {
    }

    [DictTable()]
    public class RangeFlag : DictTable
    {
    }

    [DictTable()]
    public class RepetFlag : DictTable
    {
    }

    [DictTable()]
    public class PriceType : DictTable
    {
    }

    [DictTable()]
    public class ReturnCardFlag : DictTable
    {
    }

    [DictTable()]
    public class CardFlag : DictTable
    {
    }

    [DictTable()]
    public class Status : DictTable
    {
    }

    [DictTable()]
    public class IOFlag : DictTable
    {
    }

    [DictTable()]
    public class Reason : DictTable
    {
    }

    [DictTable()]
    public class PriceFlag : DictTable
    {
    }
}
