namespace Quanerel.Core
{
    /// <summary>
    /// Base of the service classes: Db is the DbOpr of the current request, handed out by the
    /// DbProvider that the host installs at start (WebDb.InitApp sets a WebDbProvider).
    /// </summary>
    public class BaseServ
    {
        public static IDbProvider DbProvider;

        public static DbOpr Db
        {
            get { return DbProvider.GetDb(); }
        }
    }
}
