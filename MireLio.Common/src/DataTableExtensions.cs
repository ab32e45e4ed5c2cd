using System.Collections.Generic;
using System.Data;

namespace MireLio.Common
{
    /// <summary>
    /// dt.ToEntityList&lt;T&gt;(): XmlSendResult.ToEntityList&lt;T&gt;(dt) in the form 014 and 025 call it.
    /// </summary>
    public static class DataTableExtensions
    {
        public static List<TEntity> ToEntityList<TEntity>(this DataTable dtMaster) where TEntity : class
        {
            return XmlSendResult.ToEntityList<TEntity>(dtMaster);
        }
    }
}
