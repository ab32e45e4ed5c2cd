/*
 * Reads the operators that are flagged as salesmen and have Status '1' from the Operator table and
 * returns them as Assistant objects. A caller can limit the list to one branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.SQLite;
using JalnoVo;
using Quanerel.Core;
namespace MiraRen
{
    public class AssistantDao : SQLiteHelper
    {
        public AssistantDao()
        {
            CreateConnectionString_Base();
        }

        /// <summary>
        /// BranchId is used only when isSelectOwnerBranch is true. In that case it is trimmed
        /// first, so it must not be null.
        /// </summary>
        public List<Assistant> LoadAll(string BranchId,bool isSelectOwnerBranch = false)
        {
            String sSql = @"select Id,
                                    Name,
                                    Status 
                               from Operator 
                              where salesmanflag='1'
                                    and  Status ='1' ";
            List<SQLiteParameter> param = new List<SQLiteParameter>();
            if (isSelectOwnerBranch)
            {
                // Both sides are trimmed before they are compared. A stored Id of '001  '
                // therefore matches a parameter ' 001 ', because rtrim clears the column's
                // trailing spaces and Trim clears both ends of the argument.
                sSql += " and rtrim(BranchId)=@BranchId";
                param.Add(new SQLiteParameter("@BranchId", BranchId.Trim()));
            }
            List<Assistant> iList = new List<Assistant>();
            // When no branch filter is added, null is passed instead of an empty parameter array.
            using (IDataReader dr = ExecuteReader_Base(sSql, param.Count > 0 ? param.ToArray() : null))
            {
                while (dr.Read())
                {
                    Assistant info = new Assistant();
                    info.Id = GetString(dr["Id"]);
                    info.Name = GetString(dr["Name"]);
                    info.Status = GetString(dr["Status"]);
                    iList.Add(info);
                }
            }
            return iList;
        }
    }
}
