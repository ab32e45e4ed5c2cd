/*
 * Answers two yes/no grant checks against the base database by counting matching rows: whether a
 * member class may be used at a branch, and whether a member has a credit grant at a branch. Null
 * arguments are bound as empty strings, and a count above zero gives true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using JalnoVo;

namespace MiraRen
{
    public class VipClsBranchGrantDao : SQLiteHelper
    {
        public VipClsBranchGrantDao()
		{
            CreateConnectionString_Base();
		}
        
 		public bool IsExistsVipClsBranchGrant(string vipClsId,string branchId)
		{
            bool isGranted = false;         
            
            // The left join means a class with no grant row at all still gives true when its flag
            // is '0'.
            string cmdText = @"select count(1) from VipCls a
                                        left join VipClsBranchGrant b on a.Id=b.VipClsId
                                        where a.Id=@vipClsId and (b.BranchId=@branchId or a.SuperBranchGrantFlag='0')";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            parms.Add(new SQLiteParameter("@vipClsId", vipClsId ?? string.Empty));
            parms.Add(new SQLiteParameter("@branchId", branchId ?? string.Empty));
            
            
			// count(1) always yields one row, so the scalar is a number. It is converted through
			// its string form.
			int val = Convert.ToInt32(ExecuteScalar_Base(cmdText, parms.ToArray()).ToString());
			if (val > 0)
			{				
                isGranted = true;
			}
            
            return isGranted;            
		}

        public bool IsExistsVipCreditBranchGrant(string vipId, string branchId)
        {
            bool isGranted = false;

            // Both vipId and BranchId must match a grant row exactly. There is no flag fallback as
            // in IsExistsVipClsBranchGrant.
            string cmdText = "select count(1) from VipCreditBranchGrant where vipId=@vipId and BranchId=@branchId";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            parms.Add(new SQLiteParameter("@vipId", vipId ?? string.Empty));
            parms.Add(new SQLiteParameter("@branchId", branchId ?? string.Empty));


            int val = Convert.ToInt32(ExecuteScalar_Base(cmdText, parms.ToArray()).ToString());
            if (val > 0)
            {
                isGranted = true;
            }

            return isGranted;
        }
    }
}
