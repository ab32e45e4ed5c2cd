using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;
using PelmeRa.Model;

namespace PelmeRa.Dal
{
	public partial class ReportFilterConditionDao : BaseDao
	{
	}
}
