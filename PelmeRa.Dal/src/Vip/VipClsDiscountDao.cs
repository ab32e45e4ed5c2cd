/*
 * Removes every row of VipClsDiscount, for all card classes, with one TRUNCATE TABLE.
 */
using LanteTec.Dal;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Vip
{
    public class VipClsDiscountDao : BaseDao
    {
        public void TrunCate()
        {
            Context.Execute("TRUNCATE TABLE VipClsDiscount");
        }
    }
}
