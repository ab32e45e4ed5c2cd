namespace ZalvoRa.Core
{
    using System.Data;

    /// <summary>
    /// Carries a second result table (totals) back out of a query method.
    /// </summary>
    public class DataTableRef
    {
        public DataTable Table { get; set; }
    }
}
