/*
 * LoadVipFlowType returns a reader over every column and row of DictTable, with no filter applied.
 */
using LanteTec.Dal;
using PelmeRa.Model;
using System.Data;
using System.Linq;

namespace PelmeRa.Dal
{
    public class DictVipFlowTypeDao : BaseDao
    {
        public IDataReader LoadVipFlowType(string value)
        {
            string sql = @" select * from  DictTable";
            return Context.GetRecordReader(sql);
        }
    }
}
