/*
 * Serves mobile-client account calls against the User, Customer, UserFunc and Software tables:
 * login with device binding, password change, server date, and listing the colleagues of a user's
 * customer. ListByUserId is the main path. It checks the stored password, binds the first device
 * serial it sees or rejects a different one, and then builds one delimited record for each valid
 * customer of the user. Results come back as short string codes or delimited text. Queries run
 * through the shared Db helper, some with bound parameters and some with values quoted by
 * SqlUtil.GetSQLValue.
 */
using System;
using System.Data;
using System.Linq;
using Quanerel.Core;

namespace MireLio.BLL.Account
{
    public class AccountServ : BaseServ
    {

        /// <summary>
        /// Return codes: "1" means no valid user or an empty stored password, "2" means the
        /// password differs (an exact, case-sensitive comparison), and "3" means the device serial
        /// could not be bound or differs from the bound one. Otherwise the method returns the
        /// customer list, and "0" only when the customer query returns null.
        /// </summary>
        public static string ListByUserId(string Id, string Password, string SerialId)
        {
            try
            {
                string sql = @"select Password,SerialId from [User]
                                    where ValidFlag='1' and Id=@Id";
                Db.AddStrP("Id", Id);
                DataRow row = Db.GetRow(sql);
                if (row == null || BaseUtil.VarToStr(row["Password"]) == "")
                {
                    return "1";
                }
                //check password
                string pwd = BaseUtil.VarToStr(row["Password"]);
                if (pwd == null || !Password.Equals(pwd))
                {
                    return "2";
                }

                //check mobile serial
                string serialid = BaseUtil.VarToStr(row["SerialId"]);
                // An empty stored SerialId means no device is bound yet, so the caller's serial is
                // saved. An update that changes zero rows counts as a binding failure.
                if (serialid == null || serialid.Length <= 0)
                {
                    sql = @"update [User] set SerialId=@SerialId where Id=@Id";
                    Db.AddStrP("SerialId", SerialId);
                    Db.AddStrP("Id", Id);
                    if (Db.Exec(sql) <= 0)
                    {
                        return "3";
                    }
                }
                else if (!serialid.Equals(SerialId))
                {
                    return "3";
                }


                //get app info
                string strReturn = "";

                // Id is bound again for this query. Both the user row and the customer row must
                // have ValidFlag '1'.
                sql = @"select ServiceUrl,Id from Customer where Id in (select CustomerId from [User] where Id=@Id and ValidFlag='1') and ValidFlag='1'";
                Db.AddStrP("Id", Id);
                DataTable tabCustomer = Db.GetTable(sql);
                if (tabCustomer != null)
                {
                    foreach (DataRow rowCus in tabCustomer.Rows)
                    {
                        sql = "select ValidDate from [User]"
                              + " where Id=" + SqlUtil.GetSQLValue(Id)
                              + " and CustomerId=" + SqlUtil.GetSQLValue(rowCus["Id"]);
                        string validdate = BaseUtil.VarToStr(Db.GetScalar(sql));
                        // A non-empty valid date is normalised to yyyy-MM-dd; an empty one stays
                        // empty in the record.
                        if (validdate != "")
                        {
                            DateTime date = BaseUtil.VarToDate(validdate);
                            validdate = date.ToString("yyyy-MM-dd");
                        }
                        //用户更新地址

                        string ServiceUrl = BaseUtil.VarToStr(rowCus["ServiceUrl"]);
                        string Credence = BaseUtil.VarToStr(rowCus["Id"]);
                        // This query depends only on the user id, so every customer record
                        // receives the same function list. Each FuncId is followed by "|", so
                        // functions 1 and 3 give "1|3|".
                        sql = " select * from UserFunc where UseFlag='1' and UserId=" + SqlUtil.GetSQLValue(Id);
                        DataTable tabFunc = Db.GetTable(sql);
                        string strTemp = "";
                        if (tabFunc != null)
                        {
                            foreach (DataRow rowFunc in tabFunc.Rows)
                            {
                                strTemp = strTemp + BaseUtil.VarToStr(rowFunc["FuncId"]) + "|";
                            }
                        }

                        sql = @"select Software.Name from Software Software,
                            Customer,
                            [User]
                            where Software.Id=Customer.SoftwareId
                            and Customer.Id=[User].CustomerId
                            and [User].Id=" + SqlUtil.GetSQLValue(Id) + " and Customer.Id="
                            + SqlUtil.GetSQLValue(rowCus["Id"]);
                        string softName = BaseUtil.VarToStr(Db.GetScalar(sql));
                        // Each record is "Credence,ServiceUrl,validdate,functions,softName;". For
                        // example, customer A with URL U, no valid date, functions 1 and 3 and
                        // software S gives "A,U,,1|3|,S;".
                        strReturn = strReturn + Credence
                            + "," + ServiceUrl
                            + "," + validdate
                            + "," + strTemp
                            + "," + softName
                            + ";";

                    }
                    return strReturn;
                }
            }
            catch (Exception err)
            {
                throw err;
            }

            return "0";
        }

        /// <summary>
        /// Returns "1" when at least one row was updated and "0" when the id matched no row; the
        /// password is stored as passed in.
        /// </summary>
        public static string UpdateUserPwd(string Id, string Password)
        {
            string res = "0";
            try
            {
                string sql = @"update [User] set Password=@Password where Id=@Id";
                Db.AddStrP("Password", Password);
                Db.AddStrP("Id", Id);

                if (Db.Exec(sql) > 0)
                {
                    res = "1";
                }
            }
            catch (Exception err)
            {
                res = "0";
                throw err;
            }

            return res;
        }

        public static string GetServerTime()
        {
            // DateTime.Now is only the starting value. On success the database server's date
            // replaces it, and a failure propagates instead of falling back to the local clock.
            DateTime date = DateTime.Now;
            try
            {
                string sql = " select getdate()";
                date = BaseUtil.VarToDate(Db.GetScalar(sql));
            }
            catch (Exception err)
            {
                throw err;
            }
            return date.ToString("yyyy-MM-dd");
        }


        /// <summary>
        /// Lists every user of the given user's customer, the user included. An unknown Id makes
        /// the subquery NULL, and CustomerId = NULL matches no rows.
        /// </summary>
        public static DataTable GetUsersInfo(string Id)
        {
            string sql = @"select Name,Title,ValidDate from [User]
                                where CustomerId=(select CustomerId from [User] where Id=" + SqlUtil.GetSQLValue(Id) + ")";
            return Db.GetTable(sql);
        }
    }
}
