/*
 * Covers the Customer table: delete, single and full lookups, the highest numbered id for a
 * prefix, and two SQL Server calculations. Queries built by concatenation pass values through
 * SqlUtil.GetSQLValue, while the unpaid balance and price methods bind SqlParameter values and
 * convert the scalar result with BaseUtil.VarToFloat.
 */
using System.Data;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    public class CustomerDao : BaseDao
    {
        public void Delete(string key)
        {
            string sql = " Delete from Customer" + " where Id = " + SqlUtil.GetSQLValue(key);

            Context.Execute(sql);
        }

        public string GetMaxCustomerNo(string no, int autoIdLength)
        {
            // SQL Server's substring from position 0 yields one character fewer than the length
            // given, so this compares everything except the last autoIdLength characters with no.
            // For example, Id "C0012" with autoIdLength 3 gives substring(Id,0,3) = "C0", so it
            // matches no "C0". The largest such Id is returned.
            string sql = @"select max(Id) from Customer where substring(Id,0,len(rtrim(Id))-" + (autoIdLength - 1) + ")= " + SqlUtil.GetSQLValue(no) + @" and len(Id)>=" + autoIdLength;
            return BaseUtil.VarToStr(Context.GetScalar(sql));
        }

        public IDataReader GetAllCustomerNames()
        {
            string sql = @"select Id,Name from Customer";
            return Context.GetRecordReader(sql);
        }

        public IDataReader GetCustomerInfo(string key)
        {
            string sql = @"select * from Customer where Id=" + SqlUtil.GetSQLValue(key);

            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 查询客户未收款账额
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        public double GetCustomerUnpaidAccount(string customerId)
        {
            // Subtracts paid from sheet amounts over the customer's sheets with PayStatus '0' or
            // '1', plus opening-balance rows with AccountFlag '1'. Opening rows of AccountType '1'
            // have SheetAmt negated. For example, a sheet of 100 paid 40 plus a type '1' opening
            // row of 30 paid 0 gives (100-30)-(40+0)=30.
            string sql = @"SELECT SUM(SheetAmt)-SUM(PaidAmt) UnpaidAccount FROM 
                            (SELECT SheetAmt,PaidAmt FROM dbo.CustSheetStatus WHERE CustomerId=@CustomerId AND PayStatus IN ('0','1')
                            UNION ALL 
                            SELECT (case when AccountType = '1' then -1 ELSE 1 END) * SheetAmt SheetAmt,PaidAmt FROM dbo.BeginAccountSettings WHERE Id=@CustomerId AND AccountFlag='1' AND Status IN ('0','1')) t";
            // One parameter serves both halves of the UNION, matching CustomerId in one table and
            // Id in the other.
            var par = new System.Data.SqlClient.SqlParameter("@CustomerId", customerId);
            return BaseUtil.VarToFloat(Context.GetScalar(sql, par));
        }

        public double GetJZPrice(string customerId, string customerGradeId, string itemId, string barcode)
        {
            // The price comes from the database scalar function Bi_Fn_Get_CustomerJZPrice, called
            // with the four bound inputs.
            string sql = @"select dbo.Bi_Fn_Get_CustomerJZPrice(@CustomerId,@CustomerGradeId,@ItemId,@Barcode)";
            var pars = new System.Data.SqlClient.SqlParameter[] {
                new System.Data.SqlClient.SqlParameter("@CustomerId", customerId),
                 new System.Data.SqlClient.SqlParameter("@CustomerGradeId", customerGradeId),
                 new System.Data.SqlClient.SqlParameter("@ItemId", itemId),
                 new System.Data.SqlClient.SqlParameter("@Barcode", barcode)
            };
            return BaseUtil.VarToFloat(Context.GetScalar(sql, pars));
        }
    }
}
