/*
 * Empty data access class for SMS recipient data that inherits everything from BaseDao.
 */
namespace PelmeRa.Dal.SMS
{
    using ZalvoRa.Core;
    using System.Data.SqlClient;
    using LanteTec.Dal;

    public class MsgToDao : BaseDao
    {
        
    }
}
