/*
 * Reads option id and name pairs from DictTable by dictionary type. It can read several types in
 * one batch, or one type with an extra filter. A fixed receivable/payable list is built in SQL
 * without reading a table. Every result has the columns Id and Name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Dict
{
    /// <summary>
    ///  数据字典数据存取
    /// </summary>
    public class DictTableDao : BaseDao
    {
        /// <summary>
        /// 取多个字典
        /// </summary>
        /// <param name="tableTypes">类型目录</param>
        /// <returns>字典表</returns>
        public DataSet GetMultipleEnum(Dictionary<string, string> tableTypes)
        {
            // One statement per entry: the key becomes a literal objName column that labels the
            // rows, and the value selects DictType.
            string sqlMultipleEnum = "select '{0}' objName, OptionId as Id,OptionName as Name from DictTable where DictType='{1}';";
            StringBuilder sqlEnumStr = new StringBuilder();
            foreach (KeyValuePair<string, string> item in tableTypes)//枚举
            {
                // Both parts are trimmed and single quotes are doubled before going inside the
                // quoted literals, e.g. key a'b is written as 'a''b'.
                sqlEnumStr.Append(string.Format(sqlMultipleEnum,
                    item.Key.ToString().Trim().Replace("'", "''"),
                    item.Value.ToString().Trim().Replace("'", "''")));
            }

            // The statements run as one batch, giving one table per dictionary entry in entry
            // order; an empty dictionary gives empty command text.
            return Context.GetDataSet(sqlEnumStr.ToString());
        }

        /// <summary>
        /// 获取字典
        /// </summary>
        /// <param name="dictType">字典类型</param>
        /// <param name="where">查询条件</param>
        /// <returns>字典</returns>
        public  IDataReader GetDict(string dictType, string where)
        { 
            string sql = "select  OptionId as Id,OptionName as Name from DictTable where DictType=@dictType and {0};";
            // The where text is inserted verbatim after AND, so it must be a complete condition,
            // such as 1=1 when no filter is wanted.
            sql = string.Format(sql, where);
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@dictType",SqlDbType.NVarChar)};
            parameters[0].Value = dictType ?? "";
            return Context.GetRecordReader(sql, parameters);
        }

        /// <summary>
        /// 获取应收应付字典
        /// </summary>
        /// <returns>字典</returns>
        public IDataReader GetAccountTypeDict()
        {
            // Two constant rows: Id '0' for receivable and Id '1' for payable.
            string sql = @"select  '0' as Id,'应收' as Name
                          union all select  '1' as Id,'应付' as Name";
            return Context.GetRecordReader(sql);
        }
    }
}
