/*
 * Builds the primary-key part of a WHERE clause for an entity, together with its matching
 * parameters. GetSubSql writes one "column=@column" term per key field, joined with "and". GetPs
 * creates a SqlParameter for each key field in the same order, through Common.GetParameter.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;
using LanteTec.Model ;

namespace LanteTec.Bll
{
    /// <summary>
    /// 构造EntityInfo的Where条件语句。
    /// </summary>
    internal class KeyTable
    {
        private EntityInfo _Info;
        private Object _PKValue;
        internal KeyTable(EntityInfo eInfo, object pkValue)
        {
            this._Info = eInfo;
            this._PKValue = pkValue;
        }

        /// <summary>
        /// 根据构建的语句提参数
        /// </summary>
        /// <returns></returns>
        public SqlParameter[] GetPs()
        {
            SqlParameter[] ps = new SqlParameter[_Info.GetPKFields().Length];
            List<Object> avalues = new List<object>();

            // A composite key expects _PKValue to be an object[] in key-field order. A single key
            // takes the value itself.
            if (_Info.GetPKFields().Length > 1)
            {
                avalues.AddRange(_PKValue as Object[]);
            }
            else
            {
                avalues.Add(_PKValue);
            }

            int i = -1;
            foreach (EntityFieldInfo fInfo in _Info.GetPKFields())
            {
                i++;
                ps[i] = Common.GetParameter(fInfo, avalues[i]);
            }

            return ps;
        }
        /// <summary>
        /// GetWhereSql;
        /// </summary>
        /// <returns></returns> 
        public string GetSubSql(bool derive)
        {
            string re = null;
            foreach (EntityFieldInfo fInfo in _Info.GetPKFields())
            {
                string subSql;
                if (derive)
                {
                    // With derive, the column expression is compared instead of the bare column,
                    // but the parameter name stays the column. For keys Id and Code, the plain
                    // form is "Id=@Id  and Code=@Code ". No key fields gives null.
                    subSql = fInfo.SourceColumnExpr + " =@" + fInfo.SourceColumn + " ";
                }
                else
                {
                    subSql = fInfo.SourceColumn + "=@" + fInfo.SourceColumn + " ";
                }
                if (re != null)
                {
                    re = re + " and " + subSql;
                }
                else
                {
                    re = subSql;
                }
            }
            return re;
        }
    }
}
