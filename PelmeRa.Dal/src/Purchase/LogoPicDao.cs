/*
 * Treats the LogoPic table as a whole. DeleteEntry removes every row and returns true only if some
 * row was removed, while Exists reports whether any row is present.
 */
using LanteTec.Dal;
using PelmeRa.Model.Purchase;

namespace PelmeRa.Dal.Purchase
{
	/// <summary>
	/// 请货系统LOGO图片
	/// </summary>
	public class LogoPicDao : BaseDao
	{
		public bool DeleteEntry()
		{
			bool result = false;
			try
			{
				string strSql = string.Format(@" DELETE LogoPic");
				result = Context.Execute(strSql) > 0 ? true : false;
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
			return result;
		}

		/// <summary>
		/// 是否存在
		/// </summary>
		public bool Exists()
		{
			string str = "SELECT COUNT(1) FROM LogoPic";
			return System.Convert.ToInt32(Context.GetScalar(str)) > 0;
		}
	}
}
