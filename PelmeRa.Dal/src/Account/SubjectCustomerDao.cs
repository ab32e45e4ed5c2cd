/*
 * Reads and maintains the SubjectCustomer table, which pairs customer ids with a subject code. A
 * name search reads from that table when it holds any rows, and otherwise reads Customer directly
 * with empty subject codes. Other methods fill the table with missing customers and set one code
 * on every row. All SQL goes through the shared strSql field, so each method overwrites the text
 * of the others.
 */
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Account
{
    /// <summary>
    /// 科目客户 - 数据访问层
    /// </summary>
    public class SubjectCustomerDao : LanteTec.Dal.BaseDao
    {
        /// <summary>
        /// Shared by all methods. IsExistSubjectCustomer replaces it, so GetCustomerInfo must
        /// assign its own text after that check.
        /// </summary>
        private string strSql = string.Empty;

        /// <summary>
        /// 获取客户信息
        /// </summary>
        /// <param name="customerName"></param>
        /// <returns></returns>
        public System.Data.IDataReader GetCustomerInfo(string customerName)
        {
            // When SubjectCustomer has rows, only customers listed there can be found. Otherwise
            // every matching customer is returned with an empty SubjectId.
            if (IsExistSubjectCustomer())
            {
                strSql = @"SELECT ss.CustomerId,
                                                 s.Name AS CustomerName,
                                                 ss.SubjectId
                                          FROM   SubjectCustomer ss
                                                 LEFT JOIN Customer s
                                                      ON  s.Id = ss.CustomerId                  
                                          WHERE s.Name LIKE '%' + @CustomerName + '%'";
            }
            else
            { 
                strSql = @"SELECT s.Id      AS CustomerId,
                                                 s.Name    AS CustomerName,
                                                 ''        AS SubjectId
                                          FROM   Customer     s
                                          WHERE  s.Name LIKE '%' + @CustomerName + '%' ";
            }
            // A null name becomes empty, giving the pattern '%%', which matches any non-null name.
            return this.Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@CustomerName", customerName ?? string.Empty) });
        }

        /// <summary>
        /// 科目客户表是否有数据
        /// </summary>
        /// <returns></returns>
        public bool IsExistSubjectCustomer()
        {
            strSql = @"SELECT COUNT(1) FROM SubjectCustomer";
            // A null scalar becomes an empty string, which is also not "0" and so counts as having
            // rows.
            return GetResultBySimpleSql(strSql) != "0";
        }

        /// <summary>
        /// 为科目客户表创建数据
        /// </summary>
        public void SynchronizationCustomer()
        {
            // Adds one row with an empty SubjectId for each customer not yet listed, so repeated
            // calls insert nothing for customers already present.
            strSql = @"INSERT INTO SubjectCustomer
                          (
                            CustomerId,
                            SubjectId
                          )
                        SELECT Id,
                               ''
                        FROM   Customer c
                        WHERE  c.Id NOT IN (SELECT CustomerId
                                            FROM SubjectCustomer)";
            this.Context.Execute(strSql, null);
        }
        public string GetResultBySimpleSql(string strSql)
        {
            object resultStr = this.Context.GetScalar(strSql, null);
            if (resultStr != null)
            {
                return resultStr.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 全部赋相同的科目
        /// </summary>
        /// 
        /// <param name="code"></param>
        /// <returns></returns>
        public bool IsUpdateAllByCode(string code)
        {
            strSql = @"UPDATE SubjectCustomer SET SubjectId = @Code";
            // Changes every row. The result is true when at least one row was affected, so an
            // empty table gives false. A null code is stored as an empty string.
            return this.Context.Execute(strSql, new SqlParameter[] { new SqlParameter("@Code", code ?? string.Empty) }) > 0;
        }
    }
}
