/*
 * Reads DictTable, where DictType groups OptionId/OptionName pairs and the dictionary types
 * themselves are rows under DictType '' or 'SysDictionary'. Lookups return counts, single names,
 * tree nodes or option lists, and the version flag decides whether the DressColour and DressSize
 * types are shown.
 */
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;
using System.Text;

namespace PelmeRa.Dal.BaseInfo
{
    public class DictionaryDao:LanteTec.Dal.BaseDao
    {
        public int Check(string key, string value)
        {
            // Counts rows matching both the type and the option id.
            return BaseUtil.VarToInt(Context.GetScalar("select COUNT(1) from DictTable where DictType=" + SqlUtil.GetSQLValue(key) + " and OptionId=" + SqlUtil.GetSQLValue(value)));
        }
        /// <summary>
        /// 获取赠品活动的促销方式的名称
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public string GetPromotionName(string func)
        {
            // The dictionary type is fixed to 'PromotionWay'; func is matched as the OptionId.
            return BaseUtil.VarToStr(Context.GetScalar("select OptionName from DictTable where DictType='PromotionWay' and OptionId=@OptionId ", new SqlParameter("@OptionId", func ?? "")));
        }

        public IDataReader GetDicNameByType(string type, string Id)
        {
            string sql = "select OptionName from DictTable where DictType=@DictType and OptionId=@OptionId ";
            return Context.GetRecordReader(sql, new SqlParameter("@DictType", type ?? ""), new SqlParameter("@OptionId", Id ?? ""));
        }
        /// <summary>
        /// 列表
        /// </summary>
        public IDataReader ListForTree(string MultiVersion_Type,string ParentId)
        {
            // count is 1 for the root level (ParentId null or empty) and 0 otherwise.
            StringBuilder sb = new StringBuilder(@" select  a.DictType ParentId,a.OptionId Id,a.OptionName Name," +
               (string.IsNullOrEmpty(ParentId) ? "1" : "0")
                + @" as count from DictTable a where DictType in('','SysDictionary') ");
            
            // Blank ParentId lists rows under DictType ''; "ALL" adds no further DictType filter
            // beyond the IN list; any other value filters on @ParentId. A whitespace-only ParentId
            // gets count 0 but still the '' filter. @ParentId is bound in every case, even when
            // the text does not use it.
            if (string.IsNullOrWhiteSpace(ParentId))
            {
                sb.Append(" and a.DictType='' ");
            }
            else if(ParentId!="ALL")
            {
                sb.Append(@"and a.DictType=@ParentId ");
            }
            // Only version "C" keeps DressColour and DressSize.
            if (MultiVersion_Type!="C")//根据版本不同，显示不同的字典类型
            {
                sb.Append(" and a.OptionId not in( 'DressColour','DressSize')");
            }
            sb.Append(" group by a.DictType,a.OptionId,a.OptionName,FlowId order by a.DictType,FlowId");
            return this.Context.GetRecordReader(sb.ToString(), new SqlParameter("@ParentId", ParentId ?? ""));
        }

        public IDataReader GetSysDictionary()
        {
            // Always excludes DressColour and DressSize, with no version check.
            string strSql = @"  select OptionId as Id, OptionName as  Name from  dicttable where dicttype='SysDictionary' and OptionId <>'DressColour'  and OptionId<>'DressSize'";
            return this.Context.GetRecordReader(strSql);
        }

        public IDataReader GetDictionary(string dictType)
        {
            string strSql = @"select a.Id as Id,a.Name as Name from (select OptionId as Id, OptionName as Name from DictTable where DictType = @DictType) a where 1=1";
            return this.Context.GetRecordReader(strSql, new SqlParameter("@DictType", dictType ?? ""));
        }
    }
}
