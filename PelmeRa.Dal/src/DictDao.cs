/*
 * Reads id/name option pairs from DictTable filtered by DictType. GetProperty and GetVipFlag
 * append caller-supplied SQL after a fixed type condition, whereas GetDictTableList binds both the
 * type and the search text as parameters.
 */
using LanteTec.Dal;
using PelmeRa.Model;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    public class DictDao : BaseDao
    {
        public IDataReader GetProperty(string varSql)
        {
            // varSql is appended straight after the DictType condition, so it has to start with a
            // connector such as "and", or with an "order by".
            string sql = @" select optionid,optionname from DictTable where DictType='Property' " + varSql;
            return Context.GetRecordReader(sql);
        }

        public IDataReader GetVipFlag(string varSql)
        {
            string sql = @" select optionid Id,optionname Name from DictTable where DictType='VipFlag' " + varSql;
            return Context.GetRecordReader(sql);
        }
        /// <summary>
        /// 直接从字典表中获取Id和Name
        /// </summary>
        /// <param name="dictType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public IDataReader GetDictTableList(string dictType, string value)
        {

            // The search text matches as a substring of either OptionId or OptionName; a null or
            // empty value becomes '', and '%%' then matches every option of the type.
            string sql = @"select OptionId Id ,OptionName Name from DictTable where DictType=@DictType and (OptionId like '%'+@Value+'%' or OptionName like '%'+@Value+'%')";
            SqlParameter[] paras = {
                new SqlParameter("@DictType", (object)dictType ?? ""),
                new SqlParameter("@Value", (object)value ?? "")
            };
            return Context.GetRecordReader(sql, paras);
        }
    }
}
