/*
 * Reads and updates rows of the Operator table through the SQLite helper base class, whose
 * connection string each constructor sets up before any query runs. Login checks an id and
 * password and reports the outcome as a short code string. Load, SearchByWeixinId and
 * GetOperatorByOperIdAndBranchId each look up one operator by a different key and copy the row
 * into an Operator, returning null unless exactly one row matches. ChangeOperPwd overwrites the
 * stored password. Every query in this class passes its values as SQL parameters rather than
 * splicing them into the SQL text.
 */
using System;
using System.Collections.Generic;

using JalnoVo;
using System.Data;
using System.Data.SQLite;

namespace MiraRen
{
    public class OperatorDAO : SQLiteHelper
    {
        

        /// <summary>
        /// Sets up the base class's connection string once per instance, ahead of any query method
        /// below.
        /// </summary>
        public OperatorDAO()
        {
            CreateConnectionString_Base();
        }

        /// <summary>
        /// Returns a one-character status code rather than a bool: "2" when the id and password do
        /// not match exactly one row, "3" when that row's status is "0", "0" when its
        /// RequireValidateMacAddr is "0", and "1" otherwise. The checks run in that order, so an
        /// operator whose status is "0" gets "3" whatever the MAC flag holds.
        /// </summary>
        public string Login(string OperatorId, string password, string branchId)
        {
            //先检查登录
            string SqlversionChk = @"select RequireValidateMacAddr
                                                    ,RoleId
                                                    ,status from Operator 
                                                    where Id=@OperatorId and Password=@Password ";
            List<System.Data.SQLite.SQLiteParameter> loginParams = new List<System.Data.SQLite.SQLiteParameter>();
            loginParams.Add(new System.Data.SQLite.SQLiteParameter("@OperatorId", OperatorId));
            // The password is compared with the stored column exactly as passed, with no
            // transformation here, so the caller must supply it in the same form the table stores
            // it; Load, by contrast, runs that column through StreamUtil.Decrypt on read.
            loginParams.Add(new System.Data.SQLite.SQLiteParameter("@Password", password));

            DataTable tbl = ExecuteDataTable_Base(SqlversionChk, loginParams.ToArray());

            // A null table, no match, or more than one matching row all fall through to "2"; only
            // a single matching row counts as a successful login.
            if (tbl != null && tbl.Rows.Count == 1)
            {
                object requireMACValidate = tbl.Rows[0]["RequireValidateMacAddr"];
                object roleId = tbl.Rows[0]["RoleId"];
                // ToString on a database null gives an empty string, so a row with no status is
                // not treated as "0" and goes on to the MAC check.
                string status = tbl.Rows[0]["status"].ToString();

                //3.检查操作员是否离职
                if(status=="0")
                {
                    return "3";
                }
                // A null column arrives as DBNull, not null, so the null test only guards against
                // a missing object. DBNull's text is empty, which fails the "0" comparison and
                // leads to "1". Whitespace is trimmed, so " 0 " still returns "0".
                if (requireMACValidate != null && requireMACValidate.ToString().Trim() == "0")
                {
                    //检查MAC
                    return "0";
                   
                }
                return "1";//通过
            }

            return "2";//不通过
        }

        /// <summary>
        /// Looks the operator up by either account id or mobile number using the same input, and
        /// returns a filled Operator only when exactly one row matches; otherwise it returns null.
        /// </summary>
        public Operator Load(string OperId)
        {
            Operator Oper = null;
            string sql = @"select Id,
                                     Name,
                                     Status,
                                     BranchId,
                                     Password,
                                     SuperGrantFlag,
                                     SubordinateGrantFlag,
                                     ParticularGrantFlag,
                                     CashierGrant,
                                     DiscountRate,
                                     RequireValidateMacAddr,
                                     RoleId,
                                     DiscountAmt,
                                     SheetDiscountAmtRate,
                                     DiscountAmtFlag,
                                     CashierFlag,
                                     SalesmanFlag,
                                     mobile,
                                     EvtatixReturnPwd,
                                     PurchasePriceFlag,
                                     PurchasePriceRaiseRateFlag,
                                     PurchasePriceRaiseRate,HideCostPriceFlag,HideDeliveryPriceFlag,HideSalesPriceFlag
                                from Operator where Id=@OperId or mobile = @Mobile";
            List<System.Data.SQLite.SQLiteParameter> paralist = new List<System.Data.SQLite.SQLiteParameter>();
            paralist.Add(new System.Data.SQLite.SQLiteParameter("@OperId", OperId));
            // The same value is bound to both placeholders, so the caller can pass either an id or
            // a mobile number without saying which.
            paralist.Add(new System.Data.SQLite.SQLiteParameter("@Mobile", OperId));
            DataTable Opertable = ExecuteDataTable_Base(sql, paralist.ToArray());
            // If the value equals one operator's Id and another operator's mobile, two rows come
            // back and the method returns null rather than choosing one.
            if (Opertable != null && Opertable.Rows.Count == 1)
            {
                Oper = new Operator();
                Oper.Id = GetString(Opertable.Rows[0]["Id"]);
                Oper.Name = GetString(Opertable.Rows[0]["Name"]);
                Oper.Status = GetString(Opertable.Rows[0]["Status"]);
                Oper.BranchId = GetString(Opertable.Rows[0]["BranchId"]);
                // Password is the one column read with ToString and passed through
                // StreamUtil.Decrypt with a fixed key, so Oper.Password holds that call's output,
                // not the raw column.
                Oper.Password = StreamUtil.Decrypt((Opertable.Rows[0]["Password"]).ToString(), "CHANGEME"); ;
                Oper.SuperGrantFlag = GetString(Opertable.Rows[0]["SuperGrantFlag"]);
                Oper.SubordinateGrantFlag = GetString(Opertable.Rows[0]["SubordinateGrantFlag"]);
                Oper.ParticularGrantFlag = GetString(Opertable.Rows[0]["ParticularGrantFlag"]);
                Oper.CashierGrant = GetString(Opertable.Rows[0]["CashierGrant"]);
                // DiscountRate, DiscountAmt, SheetDiscountAmtRate and PurchasePriceRaiseRate go
                // through GetDouble; every other column except Password goes through GetString.
                Oper.DiscountRate = GetDouble(Opertable.Rows[0]["DiscountRate"]);
                Oper.RequireValidateMacAddr = GetString(Opertable.Rows[0]["RequireValidateMacAddr"]);
                Oper.RoleId = GetString(Opertable.Rows[0]["RoleId"]);
                Oper.DiscountAmt = GetDouble(Opertable.Rows[0]["DiscountAmt"]);
                Oper.SheetDiscountAmtRate = GetDouble(Opertable.Rows[0]["SheetDiscountAmtRate"]);
                Oper.DiscountAmtFlag = GetString(Opertable.Rows[0]["DiscountAmtFlag"]);
                Oper.CashierFlag = GetString(Opertable.Rows[0]["CashierFlag"]);
                Oper.SalesmanFlag = GetString(Opertable.Rows[0]["SalesmanFlag"]);
                Oper.mobile = GetString(Opertable.Rows[0]["mobile"]);
                Oper.EvtatixReturnPwd = GetString(Opertable.Rows[0]["EvtatixReturnPwd"]);
                Oper.PurchasePriceFlag = GetString(Opertable.Rows[0]["PurchasePriceFlag"]);
                Oper.PurchasePriceRaiseRateFlag = GetString(Opertable.Rows[0]["PurchasePriceRaiseRateFlag"]);
                Oper.PurchasePriceRaiseRate = GetDouble(Opertable.Rows[0]["PurchasePriceRaiseRate"]);
                Oper.HideCostPriceFlag = GetString(Opertable.Rows[0]["HideCostPriceFlag"]);
                Oper.HideDeliveryPriceFlag = GetString(Opertable.Rows[0]["HideDeliveryPriceFlag"]);
                Oper.HideSalesPriceFlag = GetString(Opertable.Rows[0]["HideSalesPriceFlag"]);
            }
            return Oper;
        }

        /// <summary>
        /// Overwrites the stored password for one operator id with PW exactly as given, and reports
        /// whether any row was updated. Because the readers in this class run the column through
        /// StreamUtil.Decrypt, PW must already be in the form that call reads back, and Login
        /// compares against this same stored value.
        /// </summary>
        public bool ChangeOperPwd(string operId, string PW)
        {
            bool isSu = false;
            
            string sql = @"update Operator
                                              set Password=@Password  
                                            where Id=@OperId ";
            List<System.Data.SQLite.SQLiteParameter> pwdParams = new List<System.Data.SQLite.SQLiteParameter>();
            pwdParams.Add(new System.Data.SQLite.SQLiteParameter("@Password", PW));
            pwdParams.Add(new System.Data.SQLite.SQLiteParameter("@OperId", operId));
            int i = ExecuteNonQuery_Base(sql, pwdParams.ToArray());
            // An unknown operId updates no rows, giving i of 0 and a false result.
            if (i > 0)
            {
                isSu = true;
            }
            return isSu;
        }
        /// <summary>
        /// Finds the single operator whose WeixinId equals key; zero or several matches give null.
        /// The column list adds WeixinId and WeixinPhoto but leaves out PurchasePriceRaiseRateFlag
        /// and PurchasePriceRaiseRate, so those two properties keep Operator's initial values on
        /// objects returned from here.
        /// </summary>
        public Operator SearchByWeixinId(string key)
        {
            Operator Oper = null;
            string sql = @"select Id,
                                     Name,
                                     Status,
                                     BranchId,
                                     Password,
                                     SuperGrantFlag,
                                     SubordinateGrantFlag,
                                     ParticularGrantFlag,
                                     CashierGrant,
                                     DiscountRate,
                                     RequireValidateMacAddr,
                                     RoleId,
                                     DiscountAmt,
                                     SheetDiscountAmtRate,
                                     DiscountAmtFlag,
                                     CashierFlag,
                                     SalesmanFlag,
                                     mobile,
                                     EvtatixReturnPwd,
                                     WeixinId,
                                     WeixinPhoto,
                                     PurchasePriceFlag,HideCostPriceFlag,HideDeliveryPriceFlag,HideSalesPriceFlag
                                from Operator where WeixinId=@WeixinId ";
            List<System.Data.SQLite.SQLiteParameter> paralist = new List<System.Data.SQLite.SQLiteParameter>();
            paralist.Add(new System.Data.SQLite.SQLiteParameter("@WeixinId", key));
            DataTable Opertable = ExecuteDataTable_Base(sql, paralist.ToArray());
            if (Opertable != null && Opertable.Rows.Count == 1)
            {
                Oper = new Operator();
                Oper.Id = GetString(Opertable.Rows[0]["Id"]);
                Oper.Name = GetString(Opertable.Rows[0]["Name"]);
                Oper.Status = GetString(Opertable.Rows[0]["Status"]);
                Oper.BranchId = GetString(Opertable.Rows[0]["BranchId"]);
                // As in Load, the password property receives StreamUtil.Decrypt's output for the
                // stored column.
                Oper.Password = StreamUtil.Decrypt((Opertable.Rows[0]["Password"]).ToString(), "CHANGEME"); ;
                Oper.SuperGrantFlag = GetString(Opertable.Rows[0]["SuperGrantFlag"]);
                Oper.SubordinateGrantFlag = GetString(Opertable.Rows[0]["SubordinateGrantFlag"]);
                Oper.ParticularGrantFlag = GetString(Opertable.Rows[0]["ParticularGrantFlag"]);
                Oper.CashierGrant = GetString(Opertable.Rows[0]["CashierGrant"]);
                Oper.DiscountRate = GetDouble(Opertable.Rows[0]["DiscountRate"]);
                Oper.RequireValidateMacAddr = GetString(Opertable.Rows[0]["RequireValidateMacAddr"]);
                Oper.RoleId = GetString(Opertable.Rows[0]["RoleId"]);
                Oper.DiscountAmt = GetDouble(Opertable.Rows[0]["DiscountAmt"]);
                Oper.SheetDiscountAmtRate = GetDouble(Opertable.Rows[0]["SheetDiscountAmtRate"]);
                Oper.DiscountAmtFlag = GetString(Opertable.Rows[0]["DiscountAmtFlag"]);
                Oper.CashierFlag = GetString(Opertable.Rows[0]["CashierFlag"]);
                Oper.SalesmanFlag = GetString(Opertable.Rows[0]["SalesmanFlag"]);
                Oper.mobile = GetString(Opertable.Rows[0]["mobile"]);
                Oper.EvtatixReturnPwd = GetString(Opertable.Rows[0]["EvtatixReturnPwd"]);
                Oper.WeixinId = GetString(Opertable.Rows[0]["WeixinId"]);
                Oper.WeixinPhoto = GetString(Opertable.Rows[0]["WeixinPhoto"]);
                Oper.PurchasePriceFlag = GetString(Opertable.Rows[0]["PurchasePriceFlag"]);

                Oper.HideCostPriceFlag = GetString(Opertable.Rows[0]["HideCostPriceFlag"]);
                Oper.HideDeliveryPriceFlag = GetString(Opertable.Rows[0]["HideDeliveryPriceFlag"]);
                Oper.HideSalesPriceFlag = GetString(Opertable.Rows[0]["HideSalesPriceFlag"]);
            }
            return Oper;
        }
        /// <summary>
        /// 根据收银员账号查询收银员
        /// </summary>
        /// <param name="OperId"></param>
        /// <returns></returns>
        public Operator GetOperatorByOperIdAndBranchId(string OperId, string BranchId)
        {
            // Matches the id within the given branch, except that an operator whose RoleId is
            // "admin" matches under any BranchId. The select stops at mobile, so the returned
            // Operator leaves EvtatixReturnPwd, the purchase price fields and the hide-price flags
            // unset.
            Operator Oper = null;
            string sql = @"select Id,
                                     Name,
                                     Status,
                                     BranchId,
                                     Password,
                                     SuperGrantFlag,
                                     SubordinateGrantFlag,
                                     ParticularGrantFlag,
                                     CashierGrant,
                                     DiscountRate,
                                     RequireValidateMacAddr,
                                     RoleId,
                                     DiscountAmt,
                                     SheetDiscountAmtRate,
                                     DiscountAmtFlag,
                                     CashierFlag,
                                     SalesmanFlag,
                                     mobile
                                from Operator where Id=@OperId and (BranchId = @BranchId or RoleId='admin')";
            List<System.Data.SQLite.SQLiteParameter> paralist = new List<System.Data.SQLite.SQLiteParameter>();
            paralist.Add(new System.Data.SQLite.SQLiteParameter("@OperId", OperId));
            // Example: with BranchId "02", an id whose row has BranchId "01" and RoleId "admin" is
            // still found, while the same row with any other RoleId gives null.
            paralist.Add(new System.Data.SQLite.SQLiteParameter("@BranchId", BranchId));
            DataTable Opertable = ExecuteDataTable_Base(sql, paralist.ToArray());
            // A single match is required here as well; if more than one row passes the filter, the
            // result is null.
            if (Opertable != null && Opertable.Rows.Count == 1)
            {
                Oper = new Operator();
                Oper.Id = GetString(Opertable.Rows[0]["Id"]);
                Oper.Name = GetString(Opertable.Rows[0]["Name"]);
                Oper.Status = GetString(Opertable.Rows[0]["Status"]);
                Oper.BranchId = GetString(Opertable.Rows[0]["BranchId"]);
                Oper.Password = StreamUtil.Decrypt((Opertable.Rows[0]["Password"]).ToString(), "CHANGEME"); ;
                Oper.SuperGrantFlag = GetString(Opertable.Rows[0]["SuperGrantFlag"]);
                Oper.SubordinateGrantFlag = GetString(Opertable.Rows[0]["SubordinateGrantFlag"]);
                Oper.ParticularGrantFlag = GetString(Opertable.Rows[0]["ParticularGrantFlag"]);
                Oper.CashierGrant = GetString(Opertable.Rows[0]["CashierGrant"]);
                Oper.DiscountRate = GetDouble(Opertable.Rows[0]["DiscountRate"]);
                Oper.RequireValidateMacAddr = GetString(Opertable.Rows[0]["RequireValidateMacAddr"]);
                Oper.RoleId = GetString(Opertable.Rows[0]["RoleId"]);
                Oper.DiscountAmt = GetDouble(Opertable.Rows[0]["DiscountAmt"]);
                Oper.SheetDiscountAmtRate = GetDouble(Opertable.Rows[0]["SheetDiscountAmtRate"]);
                Oper.DiscountAmtFlag = GetString(Opertable.Rows[0]["DiscountAmtFlag"]);
                Oper.CashierFlag = GetString(Opertable.Rows[0]["CashierFlag"]);
                Oper.SalesmanFlag = GetString(Opertable.Rows[0]["SalesmanFlag"]);
                Oper.mobile = GetString(Opertable.Rows[0]["mobile"]);
            }
            return Oper;
        }






    }
}
