/*
 * Resets a member's password after matching a second identifier, updates member profile fields,
 * and fetches a member row by Id. All three work against the Vip table, with quote-doubled values
 * formatted into SQL text.
 */
using System;
using Quanerel.Core;
using ElleRio;
using ElleRio.BaseInfo;
using System.Data;
using System.Data.SqlClient;

namespace MireLio.BLL.Vip
{
    public class VipBiz:BaseServ
    {
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="cardId"></param>
        /// <param name="NewPW"></param>
        /// <param name="NumType">1——手机号码，2——证件号</param>
        /// <returns></returns>
         public static int VipResetPW(string vipId, string cardId,string NewPW, string NumType)
        {
            // Return code 1 means the password was written. Code 2 covers both no matching member
            // and an update that changed no rows.
            int flag = 2;
            string r = "";
            // NumType "1" (after trimming) checks cardId against Mobile; any other value checks it
            // against IdentityCardId. A null NumType makes Trim throw.
            if (NumType.Trim() == "1")
            {
                r = string.Format(
             "SELECT COUNT(*) FROM Vip  WHERE  Id='{0}' and Mobile='{1}'", EscapeSql(vipId), EscapeSql(cardId));
            }
            else
            { 
                r = string.Format(
             "SELECT COUNT(*) FROM Vip  WHERE  Id='{0}' and IdentityCardId='{1}'", EscapeSql(vipId), EscapeSql(cardId));
            }
            // The password is updated only when the Id and the second identifier match at least
            // one row.
            if (Convert.ToInt32(Db.GetTable(r).Rows[0][0]) > 0)
            {
                r = string.Format(
                "UPDATE Vip SET Password='{0}' WHERE  Id='{1}' ", EscapeSql(NewPW), EscapeSql(vipId));

                if (Db.Exec(r, 30) > 0)
                {
                    flag = 1;
                }
            }
            
            return flag;
        }

         /// <summary>
         /// 更新会员资料
         /// </summary>
         /// <param name="v"></param>
         /// <returns></returns>
         public static int VipUpdateInfo(VipMEntity v)
         {
             int flag = 0;

             // Placeholder numbers follow the argument list, not the SET order: {8} is Id in the
             // WHERE clause, and {9} to {11} are Sex, Birthday and FaceId.
             string s =
             string.Format(@"UPDATE Vip
	                            SET  Name='{0}'
	                                ,IdentityCardId='{1}'
	                                ,Mobile='{2}'
	                                ,Tel='{3}'
	                                ,QQ='{4}'
	                                ,Email='{5}'
	                                ,Memo='{6}'
                                    ,Addr='{7}'
                                    ,sex='{9}'
                                    ,Birthday='{10}'
                                    ,FaceId='{11}'
	                            WHERE Id='{8}'", EscapeSql(v.Name), EscapeSql(v.IdentityCardId), EscapeSql(v.Mobile), EscapeSql(v.Tel), EscapeSql(v.QQ), EscapeSql(v.Email), EscapeSql(v.Memo), EscapeSql(v.Addr), EscapeSql(v.Id), EscapeSql(v.Sex), EscapeSql(v.Birthday), EscapeSql(v.FaceId));

             // Returns 1 when any row was updated and 0 when none was affected.
             if (Db.Exec(s, 30) > 0)
             {
                 flag = 1;
             }
             return flag;
         }

         /// <summary>
         /// 根据Id查询状态正常的会员信息
         /// </summary>
         /// <returns></returns>
         public static DataRow GetVipById(string id)
         {
             // Only members whose Status is '2' are found; any other member gives the same result
             // as an unknown Id.
             string sql = string.Format("SELECT * FROM Vip WHERE Id = '{0}'  AND Status = '2'", EscapeSql(id));

             return Db.GetRow(sql);
         }

         private static string EscapeSql(object value)
         {
             return Convert.ToString(value).Replace("'", "''");
         }

    }
}
