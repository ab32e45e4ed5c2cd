using System.Data;
using System.Data.SQLite;
using JalnoVo;

namespace MiraRen
{
    /// <summary>
    /// 小票模板 (POSTemplate and its pictures POSTemplatePic in the base database). Each "where" is
    /// a condition written by the caller and is used as given; an empty one selects every row.
    /// </summary>
    public class POSTemplateDAO : SQLiteHelper
    {
        public POSTemplateDAO()
        {
            CreateConnectionString_Base();
        }

        /// <summary>
        /// 得到关于模板的id和名字
        /// </summary>
        public DataTable SelectIdName(string where)
        {
            return ExecuteDataTable_Base("select Id,Name from POSTemplate" + Where(where));
        }

        /// <summary>
        /// 得到根据id得到详细模板 (the first row the condition selects, null when none)
        /// </summary>
        public POSTemplate GetPOSTemplateById(string where)
        {
            using (IDataReader dr = ExecuteReader_Base("select * from POSTemplate" + Where(where)))
            {
                if (!dr.Read())
                {
                    return null;
                }
                POSTemplate info = new POSTemplate();
                info.Id = GetString(dr["Id"]);
                info.Name = GetString(dr["Name"]);
                info.TemplateWidth = GetString(dr["TemplateWidth"]);
                info.FreshNotPrintPriceAndNum = GetString(dr["FreshNotPrintPriceAndNum"]);
                info.PrintAutoLine = GetString(dr["PrintAutoLine"]);
                info.PrintSalePriceDecimal = GetString(dr["PrintSalePriceDecimal"]);
                info.XML = GetString(dr["XML"]);
                info.SysDefaultFlag = GetString(dr["SysDefaultFlag"]);
                info.Memo = GetString(dr["Memo"]);
                info.EvtatixTakeFlag = GetString(dr["EvtatixTakeFlag"]);
                info.PrintCartFlag = GetString(dr["PrintCartFlag"]);
                return info;
            }
        }

        public DataTable GetPosTemplatePics(string where)
        {
            return ExecuteDataTable_Base("select * from POSTemplatePic" + Where(where));
        }

        private static string Where(string where)
        {
            return string.IsNullOrEmpty(where) || where.Trim() == "" ? "" : " where " + where;
        }
    }
}
