using System.ServiceModel;
using MireLio.Hosting;

namespace Quanerel.Web
{
    /// <summary>
    /// The DbOpr of one WCF operation that runs without an HttpContext (Mono's
    /// System.ServiceModel): made on first use as Global.Application_BeginRequest makes the
    /// request's one, kept with the OperationContext, cleared on OperationCompleted where the host
    /// raises it (Mono 6.8 does not: the helper then goes with the OperationContext).
    /// </summary>
    public class OperationDb : IExtension<OperationContext>
    {
        private Quanerel.Core.DbOpr db;

        /// <summary>The helper of the current operation, or null outside an operation.</summary>
        public static Quanerel.Core.DbOpr Get()
        {
            OperationContext op = OperationContext.Current;
            if (op == null)
                return null;
            OperationDb ext = op.Extensions.Find<OperationDb>();
            if (ext == null)
            {
                ext = new OperationDb { db = new Quanerel.Core.DbOpr(Config.ConnectionString, Config.Kind) };
                op.Extensions.Add(ext);
                op.OperationCompleted += (sender, e) => ext.db.Clear();
            }
            return ext.db;
        }

        public void Attach(OperationContext owner)
        {
        }

        public void Detach(OperationContext owner)
        {
        }
    }
}
