/*
 * Reads the ApproveFlag of the InquiryForm row with the given Id and returns it as a string via
 * VarToStr.
 */
using System.Data.SqlClient;

using LanteTec.Dal;
using PelmeRa.Model.Purchase;

using ZalvoRa.Core;

namespace PelmeRa.Dal.Purchase
{
	/// <summary>
	/// InquiryFormDao 数据访问类。
	/// </summary>
	public class InquiryFormDao : BaseDao
	{
		public string ApproveFlag(string strId)
		{
			string strSql = "select ApproveFlag from InquiryForm where  Id =" + SqlUtil.GetSQLValue(strId) + " ";

			return BaseUtil.VarToStr(Context.GetScalar(strSql));

		}
	}
}
