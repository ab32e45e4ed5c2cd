/*
 * Base class for DAOs that reads the database context from the DaoProvider that created it.
 */
namespace LanteTec.Dal
{
    public class BaseDao
    {
        internal DaoProvider _Provider;
        protected DbContext Context
        {
            get
            {
                return _Provider.Context;
            }
        }
    }
}
