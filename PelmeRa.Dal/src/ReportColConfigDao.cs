/*
 * Reads every column configuration row for one report id and returns the reader from
 * Context.GetRecordReader.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Data;
using PelmeRa.Model;

namespace PelmeRa.Dal
{
	public partial class ReportColConfigDao : BaseDao
	{
		public IDataReader GetReportColConfig(int rptId)
		{
			string strSQL = string.Format(@"SELECT * FROM dbo.ReportColConfig WHERE ReportId={0} ",rptId);
			return this.Context.GetRecordReader(strSQL);
		}
	}
}
