/*
 * Runs single SQL statements against the integral reset plan table and its stored procedures
 * through the inherited Context, with no state of its own. Some methods check whether a plan is
 * approved or still pending. One approves a plan by setting ApproveFlag and EffectFlag together.
 * Others run procedures that open the reset, open the reset reminder or stop the plan. Check
 * methods return the raw scalar object, so callers decide what a match means.
 */
using System.Linq;

using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Dal
{
    /// <summary>
    /// 积分重置计划Dao
    /// </summary>
    public class IntegralResetPlanDao : BaseDao
    {
        /// <summary>
        /// 根据单号 判断其是否可以更改或删除
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public object IntegralResetApproveDao(string Id)
        {
            // Selects the constant 1 only when this Id exists with ApproveFlag 1, so a non-empty
            // result marks an approved plan; a null Id is sent as an empty string.
            string sql = "select 1 from  IntegralResetPlan where ApproveFlag=1 AND Id=@Id";
            return Context.GetScalar(sql, new SqlParameter("@Id", Id ?? ""));
        }

        /// <summary>
        /// 判断是否存在其他的积分清零计划
        /// </summary>
        /// <returns></returns>
        public object IsExistsValidPlan()
        {
            // A plan counts only when it is approved and in effect and its ResetDate is still
            // later than the database server's current time, so resets already past are ignored.
            string sql = "SELECT 1 FROM IntegralResetPlan WHERE GETDATE() < ResetDate AND ApproveFlag='1' And EffectFlag='1'";
            return Context.GetScalar(sql);
        }

        /// <summary>
        /// 判断服务是否开启
        /// </summary>
        /// <returns></returns>
        public object IsOpenServiceDao()
        {
            // Runs a procedure in the master database and hands back its scalar result unchanged;
            // the caller interprets it.
            string sql = "EXEC master.dbo.xp_sqlagent_enum_jobs 1,''";
            return Context.GetScalar(sql);
        }

        /// <summary>
        /// 开启积分清零提示服务
        /// </summary>
        public void IsOpenResetRemindDao()
        {
            string sql = "EXEC Vip_Pr_OpenResetRemind";
            Context.Execute(sql);
        }

        /// <summary>
        /// 开启积分清零服务
        /// </summary>
        public void IsOpenIntegralResetDao()
        {
            string sql = "EXEC Vip_Pr_OpenIntegralReset";
            Context.Execute(sql);
        }

        /// <summary>
        /// 审核积分清零计划
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public object IntegralApprove(string SheetId)
        {
            // Approval and effect are switched on in the same statement, so an approved plan is at
            // once treated as in effect by IsExistsValidPlan.
            string sql = "update IntegralResetPlan set ApproveFlag = '1', EffectFlag='1' where Id = @SheetId";
            return Context.GetScalar(sql, new SqlParameter("@SheetId", SheetId ?? ""));
        }

        /// <summary>
        /// 删除积分清零计划
        /// </summary>
        public void StopIntegralPlanDao()
        {
            string sql = "EXEC Vip_Pr_StopIntegralPlan";
            Context.Execute(sql);
        }
    }
}
