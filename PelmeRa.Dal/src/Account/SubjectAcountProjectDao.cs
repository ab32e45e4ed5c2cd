/*
 * Declares a data access class that adds no members to BaseDao.
 */
namespace PelmeRa.Dal.Account
{
    public class SubjectAcountProjectDao : LanteTec.Dal.BaseDao
    {
    }
}
