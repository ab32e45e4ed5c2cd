/*
 * Removes every row from ItemClsCommission with one unconditional DELETE through the data context.
 */
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;
using PelmeRa.Model;

namespace PelmeRa.Dal
{
	public partial class ItemClsCommissionDao : BaseDao
	{
		public  void Delete()
		{
			this.Context.Execute("delete from ItemClsCommission");
		}
	}
}
