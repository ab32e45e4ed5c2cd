using System.Collections.Generic;
using System.Linq;

namespace PelmeRa.Web.Controllers
{
    /// <summary>
    /// Compares report group keys: two object[] keys are equal when their items are equal one by
    /// one (a single non-array key compares as itself). Used to group rows by several columns.
    /// </summary>
    public class KeyEqualityComparer : IEqualityComparer<object>
    {
        public new bool Equals(object x, object y)
        {
            object[] a = x as object[];
            object[] b = y as object[];
            if (a == null || b == null)
            {
                return object.Equals(x, y);
            }
            return a.Length == b.Length && a.SequenceEqual(b);
        }

        public int GetHashCode(object obj)
        {
            object[] a = obj as object[];
            if (a == null)
            {
                return obj == null ? 0 : obj.GetHashCode();
            }
            int hash = 17;
            foreach (object o in a)
            {
                hash = hash * 31 + (o == null ? 0 : o.GetHashCode());
            }
            return hash;
        }
    }

    /// <summary>Result of saving a report graph: the graph's id.</summary>
    public class NewGraphIdResult<T>
    {
        public NewGraphIdResult(T newGraphId) { this.newGraphId = newGraphId; }
        public T newGraphId { get; private set; }
    }

    /// <summary>Cockpit chart data with its branch label.</summary>
    public class CockpitChartData<T1, T2>
    {
        public CockpitChartData(T1 sdata, T2 branchName) { this.sdata = sdata; this.branchName = branchName; }
        public T1 sdata { get; private set; }
        public T2 branchName { get; private set; }
    }

    /// <summary>Cockpit service data (a JSON text the chart reads).</summary>
    public class CockpitServiceData<T>
    {
        public CockpitServiceData(T serviceInfo) { this.serviceInfo = serviceInfo; }
        public T serviceInfo { get; private set; }
    }
}
