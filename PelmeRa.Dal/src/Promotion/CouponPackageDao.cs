/*
 * Runs caller-supplied SQL text through the inherited Context and passes back the integer that
 * Context.Execute returns.
 */
using System;
using System.Runtime;
using PelmeRa.Model.Promotion;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;
namespace PelmeRa.Dal.Promotion
{
    public class CouponPackageDao : BaseDao
    {
      
        public int ExecuteSql(string SQL)
        {
            int result = 0;
            try
            {
                // Execute's result is returned unchanged.
                result = Context.Execute(SQL);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }


    }
}
