/*
 * Checks whether the UnionPayMerchant table already holds a row with a given EncryptDogId value.
 */
using System;
using Quanerel.Core;
using ElleRio.UnionPay;

namespace MireLio.BLL.UnionPay
{
    public class UnionPayMerchantServ : BaseServ
    {
        /// <summary>
        /// 使用加密加密后加密锁号判断表UnionPayMerchant中是否已存在该记录。
        /// </summary>
        /// <param name="encryptDogId"></param>
        /// <returns></returns>
        public static bool ExistEncryptDogId(string encryptDogId)
        {
            string sql =
                string.Format("SELECT COUNT(1) AS CNT FROM UnionPayMerchant WHERE EncryptDogId = '{0}'", EscapeSql(encryptDogId));

            // COUNT(1) yields exactly one row even when nothing matches, so the CNT column is read
            // directly and any count above zero means present.
            return Convert.ToInt32(Db.GetRow(sql)["CNT"]) > 0;
        }

        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
