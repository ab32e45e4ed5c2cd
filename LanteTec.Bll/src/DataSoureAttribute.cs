/*
 * Method attribute naming the database that InternalDoBeforeDispatch passes to DaoProvider.Open.
 * The enum constructor stores the ConnectionDb member's name as text.
 */
using System;
using LanteTec.Model;
using LanteTec.Dal;

namespace LanteTec.Bll
{
    [AttributeUsageAttribute(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class DataSoureAttribute : Attribute
    {
        /// <summary>
        /// 数据库的名字。
        /// </summary>
        public string DbName = string.Empty;
        public DataSoureAttribute()
        {

        }
        public DataSoureAttribute(ConnectionDb dbName)
        {
            this.DbName = dbName.ToString();
        }
    }
}
