/*
 * Reads member-level classes and their grants from the local SQLite store through the inherited
 * SQLiteHelper base. Load maps a single VipCls row onto a VipCls object, the three list methods
 * return DataTables of the classes or card rules that apply to one store, and
 * GetVipClsItemClsGrantBy lists the item classes granted to a level. The constructor sets the base
 * connection string, which the query methods then use. All five query methods bind a null argument
 * as an empty string, so null never reaches the SQL parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using JalnoVo;
using VelleVel;
using Quanerel.Core;

namespace MiraRen
{
    public class VipClsDao : SQLiteHelper
    {
        public VipClsDao()
        {
            // Runs once per instance, so every new VipClsDao is ready to query straight after
            // construction.
            CreateConnectionString_Base();
        }

       
        /// <summary>
        /// Returns an empty VipCls, not null, when no row matches; the id comparison ignores case.
        /// </summary>
        public VipCls Load(string VipClsId)
        {
            // Created before the query, so a lookup with no matching row still returns this object
            // with its default fields.
            VipCls result = new VipCls();
            string cmdText = "select * from VipCls where Id=@VipClsId collate nocase";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            // A null id is bound as an empty string instead of a null parameter.
            parms.Add(new SQLiteParameter("@VipClsId", VipClsId ?? string.Empty));
            using (IDataReader reader = ExecuteReader_Base(cmdText, parms.ToArray()))
            {
                // If several rows matched, the last one read wins.
                while (reader.Read())
                {
                    result.Id = GetString(reader["Id"]);
                    result.Name = GetString(reader["Name"]);
                    result.IntegralFlag = GetString(reader["IntegralFlag"]);
                    result.VipClsCardFlag = GetString(reader["VipClsCardFlag"]);
                    // Enum.Parse throws if VipClsCardFlag holds text that is not a name or number
                    // of the enum; the same applies to SavingFlag below.
                    result.VipClsCardFlags = (VelleVel.Vip.VipClsCardFlag)Enum.Parse(typeof(VelleVel.Vip.VipClsCardFlag), GetString(reader["VipClsCardFlag"]));
                    // Discount and Deposit pass the raw column through ToString, while VipFee and
                    // MaxConsAmt below go through GetString first. In both cases
                    // BaseUtil.VarToFloat does the numeric conversion.
                    result.Discount = BaseUtil.VarToFloat(reader["Discount"].ToString());
                    result.Deposit = BaseUtil.VarToFloat(reader["Deposit"].ToString());
                    result.PreferentialFlag = GetString(reader["PreferentialFlag"]);
                    result.SavingFlag = GetString(reader["SavingFlag"]);
                    result.VipClsCardSavingFlag = (VelleVel.Vip.VipClsCardSavingFlag)Enum.Parse(typeof(VelleVel.Vip.VipClsCardSavingFlag), GetString(reader["SavingFlag"]));
                    result.PreferentialType = GetString(reader["PreferentialType"]);
                    result.PriceType = GetString(reader["PriceType"]);
                    result.SuperBranchGrantFlag = GetString(reader["SuperBranchGrantFlag"]);
                    // Integralcondition is the one numeric field read with GetDouble instead of a
                    // BaseUtil conversion.
                    result.Integralcondition = GetDouble(reader["Integralcondition"]);
                    result.ReturnCardFlag = GetString(reader["ReturnCardFlag"]);
                    result.DiscountType = GetString(reader["DiscountType"]);
                    result.IsPosOpenCard = GetString(reader["IsPosOpenCard"]);
                    result.PaidFlag = GetString(reader["PaidFlag"]);
                    result.VipFee = BaseUtil.VarToFloat(GetString(reader["VipFee"]));
                    result.MaxConsAmt = BaseUtil.VarToFloat(GetString(reader["MaxConsAmt"]));
                    // Validity is converted to an int, unlike the float amounts around it.
                    result.Validity = BaseUtil.VarToInt(GetString(reader["Validity"]));

                    result.ShoppingRebateFlag = BaseUtil.VarToStr(GetString(reader["ShoppingRebateFlag"]));
                    result.ShoppingRebateAmt = BaseUtil.VarToFloat(GetString(reader["ShoppingRebateAmt"]));
                    result.SuperItemClsGrantFlag = GetString(reader["SuperItemClsGrantFlag"]);
                    result.BeginTime = GetString(reader["BeginTime"]);
                    result.EndTime = GetString(reader["EndTime"]);
                }
            }
            // The caller gets the same object whether zero, one or several rows were read.
            return result;
        }

        /// <summary>
        /// The WHERE test on VipClsBranchGrant.BranchId drops any LEFT JOIN row that has no grant,
        /// because its BranchId is null. For example, a flag '1' class with grant rows for stores
        /// S1 and S2 appears once when posBranchId is S1, and not at all for S3.
        /// </summary>
        public DataTable GetVipClsList(string posBranchId)
        {
            // Classes with flag '0' are offered to every store; flag '1' classes need a grant row
            // for this store. UNION also removes duplicate Id/Name pairs.
            string cmdText = @" SELECT Id,Name FROM VipCls WHERE SuperBranchGrantFlag = '0'
                            UNION
                            SELECT Id,Name FROM VipCls LEFT JOIN VipClsBranchGrant ON VipClsBranchGrant.VipClsId = VipCls.Id 
                            WHERE VipCls.SuperBranchGrantFlag = '1' AND VipClsBranchGrant.BranchId = @posBranchId";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            parms.Add(new SQLiteParameter("@posBranchId", posBranchId ?? string.Empty));
            return ExecuteDataTable_Base(cmdText, parms.ToArray());
        }

        /// <summary>
        /// Also returns VipFee and Validity. UNION removes duplicates only when all four columns
        /// are equal.
        /// </summary>
        public DataTable GetVipClsListByPaidFlag(string posBranchId)
        {
            // Same store rule as GetVipClsList, limited to classes with PaidFlag '1'.
            string cmdText = @" SELECT Id,Name,VipFee,Validity FROM VipCls WHERE SuperBranchGrantFlag = '0' and  PaidFlag='1'
                            UNION
                            SELECT Id,Name,VipFee,Validity FROM VipCls LEFT JOIN VipClsBranchGrant ON VipClsBranchGrant.VipClsId = VipCls.Id 
                            WHERE VipCls.SuperBranchGrantFlag = '1' and  VipCls.PaidFlag='1' AND VipClsBranchGrant.BranchId = @posBranchId";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            parms.Add(new SQLiteParameter("@posBranchId", posBranchId ?? string.Empty));
            return ExecuteDataTable_Base(cmdText, parms.ToArray());
        }

        /// <summary>
        /// If posBranchId is itself '*', both halves select the same rows and UNION returns them
        /// once.
        /// </summary>
        public DataTable GetNoneMatterCardBranchVip(string posBranchId)
        {

            // Rows with BranchId '*' apply to all stores and are returned together with this
            // store's own rows.
            string cmdText = @"SELECT BranchId, VipClsId FROM NoneMatterCardBranchVip WHERE BranchId = '*'
                            UNION
                           SELECT BranchId, VipClsId FROM NoneMatterCardBranchVip WHERE BranchId = @posBranchId";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            parms.Add(new SQLiteParameter("@posBranchId", posBranchId ?? string.Empty));
            return ExecuteDataTable_Base(cmdText, parms.ToArray());
        }

        /// <summary>
        /// Only ItemClsId is mapped, so each returned ItemCls carries just its Id; an unknown class
        /// gives an empty list.
        /// </summary>
        public List<ItemCls> GetVipClsItemClsGrantBy(string vipClsId)
        {
            List<ItemCls> result = new List<ItemCls>();
            string cmdText = @" select *
                                from VipClsItemClsGrant
                               where vipclsId=@vipClsId";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            parms.Add(new SQLiteParameter("@vipClsId", vipClsId ?? string.Empty));
            // One ItemCls is added per grant row read. Repeated ItemClsId rows for the same level
            // therefore give repeated entries.
            using (IDataReader reader = ExecuteReader_Base(cmdText, parms.ToArray()))
            {
                while (reader.Read())
                {
                    ItemCls modelins = new ItemCls();
                    modelins.Id = GetString(reader["ItemClsId"]);
                    result.Add(modelins);
                }
            }
            return result;
        }

    }
}
