/*
 * Lists the setting categories and settings that an operator can reach through role grants. Both
 * queries join RoleOperRelation to RoleFuncGrant for the operator's roles and keep grants whose
 * FuncGrant starts with a non-zero character. They then match those FuncIds against SysSettingCls,
 * and GetSettingSettingAllByUser also joins SysSetting on FuncId. Each method returns an open
 * IDataReader for the caller to read.
 */
using System.Data;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;
namespace PelmeRa.Dal
{
    public class SysSettingClsDao:BaseDao
    {
        public virtual IDataReader GetSettingClsByUserId(string UserId)
        {
            // distinct removes repeated categories when several of the operator's roles grant the
            // same FuncId.
            string sql = @"select distinct t.Id,t.FuncId,t.Name,t.FuncUrl    from SysSettingCls t inner join (
                                                    select a.*  from RoleFuncGrant a  inner join RoleOperRelation b on  a.RoleId=b.RoleId where b.OperId=@UserId
                                            ) d on  t.FuncId=d.FuncId and  Left(d.FuncGrant,1) !=0 order by t.Id";
            SqlParameter[] parameters = new SqlParameter[] {
                    new SqlParameter("@UserId",SqlDbType.NVarChar)
            };
            // A null UserId is sent as an empty string, which matches no OperId unless one is
            // stored empty.
            parameters[0].Value = UserId ?? string.Empty;
            return Context.GetRecordReader(sql, parameters);
        }

        public virtual IDataReader GetSettingSettingAllByUser(string UserId)
        {
            // The first id list is hidden by default. When System_MultiVersion_Type is 'E', the
            // first three ids of that list come back; the other twelve stay hidden in every case.
            // The FuncUrl column comes from the matched category, not from SysSetting.
            string sql = @"select  s.Id,s.Name,s.FuncId,b.FuncUrl  from SysSetting s inner join (
                                            select distinct t.Id,t.FuncId,t.Name,t.FuncUrl  from SysSettingCls t inner join (
                                                            select a.*  from RoleFuncGrant a  inner join RoleOperRelation b on  a.RoleId=b.RoleId where b.OperId=@UserId
                                            ) d on  t.FuncId=d.FuncId and  Left(d.FuncGrant,1) !=0
                                           )  b on s.FuncId=b.FuncId 
                                            where (s.Id not in('Purchase_ReceivingNote_UpdateUnitFactor','ClearOutStocktakingToDeliveryReturning','Delivery_EnquiryTemplate_Flag','Shifts_Auto_Print_Account','Shifts_CouponPackage_Summary','Shifts_NonBusiness_Contr','Shifts_PaidVip_Summary','Shifts_Receivables_Summary','Shifts_Retail_Pay_Summary','Shifts_Retail_Summary','Shifts_User_Log','Shifts_Vip_Details','Shifts_Vip_Settle_Contr','Shifts_Vip_Summary','Retail_ReceivableAmt_NotRound')) or
                                            (exists (select 1  from SysSetting where Id='System_MultiVersion_Type' and Value='E') and s.Id in('Purchase_ReceivingNote_UpdateUnitFactor','ClearOutStocktakingToDeliveryReturning','Delivery_EnquiryTemplate_Flag'))  ";
            SqlParameter[] parameters = new SqlParameter[] {
                    new SqlParameter("@UserId",SqlDbType.NVarChar)
            };
            parameters[0].Value = UserId ?? string.Empty;
            return Context.GetRecordReader(sql, parameters);
        }
    }
}
