/*
 * Removes every row from ItemClsIntegral in one statement.
 */
using PelmeRa.Model;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Linq;

namespace PelmeRa.Dal
{
	public class ItemClsIntegralDao : BaseDao
	{
        public void Delete()
        {
            Context.Execute("delete from ItemClsIntegral");
        }
	}
}
