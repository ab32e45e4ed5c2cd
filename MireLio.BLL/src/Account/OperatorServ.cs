/*
 * Checks an operator's login against the stored password: "0" means the operator is missing or has
 * no password, "2" means a mismatch, and "1" means an exact, case-sensitive match.
 */
using System;
using System.Data;
using System.Linq;
using Quanerel.Core;

namespace MireLio.BLL.Account
{
    public class OperatorServ : BaseServ
    {
      public static string Login(string id, string pwd)
        {
            string sql = "select password from [operator]  where Id=@Id";
            Db.AddStrP("Id", id);
            DataRow row = Db.GetRow(sql);
            if (row == null || BaseUtil.VarToStr(row["password"]) == "")
            {
                return "0";
            }
            //check password
            string pwdOld = BaseUtil.VarToStr(row["password"]);
            if (pwdOld == null || !pwd.Equals(pwdOld))
            {
                return "2";
            }
            return "1";
        }
    }
}
