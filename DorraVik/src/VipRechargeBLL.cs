/*
 * Wraps VipRechargeDAO calls that read recharge records by transfer flag or by id, update the
 * transfer flag for an id, and run the combined recharge that creates card and account data. Each
 * method creates a new DAO and returns its result. An exception from the DAO is rethrown, so the
 * placeholder empty table, zero or false is never returned after a failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JalnoVo;
using MiraRen;

namespace DorraVik
{
    public class VipRechargeBLL
    {
        /// <summary>
        /// Uses transflag 0 when the caller passes nothing.
        /// </summary>
        public DataTable GetRechargeByFlag(string transflag = "0")
        {
            DataTable dt = new DataTable();
            try
            {
                dt = new VipRechargeDAO().GetRechargeByFlag(transflag);
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        public DataTable SearchRechargeEntryById(string Id)
        {
            DataTable dt = new DataTable();
            try
            {
                dt = new VipRechargeDAO().SearchRechargeEntryById(Id);
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        public int UpdateTranFlag(string Id)
        {
            int count = 0;
            try
            {
                count = new VipRechargeDAO().UpdateTranFlag(Id);
            }
            catch (Exception e)
            {
                throw e;
            }
            return count;
        }

        /// <summary>
        /// 会员卡储值并生成储值卡和储值账户
        /// </summary>
        /// <param name="vipRecharge">储值信息</param>
        /// <param name="vipDeposit">储值卡信息</param>
        public bool VipCardDepositAndCreateData(VipRecharge vipRecharge, VipDepositInfo vipDeposit, List<RechargeSchemeManage> rechargeSchemeList)
        {
            bool result = false;
            try
            {
                // rechargeSchemeList goes into the same single DAO call as the other two objects,
                // and that call does the whole recharge.
                result = new VipRechargeDAO().VipCardDepositAndCreateData(vipRecharge, vipDeposit, rechargeSchemeList);
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }
    }
}
