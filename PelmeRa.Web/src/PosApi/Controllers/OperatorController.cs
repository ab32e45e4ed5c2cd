/*
 * Handles cashier accounts for POS clients. It changes passwords with weak-password and
 * filter-list checks, and guards logins through the ASP.NET runtime cache. It also looks up
 * operators by WeChat id, by id and password, by permission type or by sync position. Most
 * endpoints pass their arguments to BaseInfoServ and map a returned DataTable or DataSet to
 * OperatorEntity rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;
using ElleRio.Api;
using Quanerel.Core;
using MireLio.BLL.Shop;
using ElleRio.BaseInfo;
using MireLio.Common;


namespace PelmeRa.Web.PosApi.Controllers
{
    /// <summary>
    /// 收银员API控制器
    /// </summary>
    public class OperatorController : BaseApiController
    {
        #region 收银员

        /// <summary>
        /// Returns 1 when the service saves the new password and 0 when it does not. It returns 2
        /// for a weak password and 3 for a password found in the filter file. The checks for 2 and
        /// 3 run only while BaseInfoServ.IsWeakPwd reports true.
        /// </summary>
        [HttpPost]
        /// <summary>
        /// 更换密码
        /// </summary>
        /// <param name="request">请求对象</param>
        /// <returns></returns>
        public int ChangeOperPwd(ChangeOperPwdRequest request)
        {
            // 如果是第一次登陆，密码不符合要求，要修改密码
            if (BaseInfoServ.IsWeakPwd())
            {
                // 解密密码
                string pw = StreamUtil.Decrypt(request.NewPW, "CHANGEME");
                // 判断是否弱密码
                if (StrUtil.IsWeakPwd(pw))
                {
                    return 2;
                }

                // 获取过滤密码文件物理路径
                string fileUrl = System.Web.HttpContext.Current.Server.MapPath("~/") + "filterPwd.txt";
                // 判断是否过滤密码
                if (StrUtil.IsFilterPwd(pw, fileUrl))
                {
                    // filterPwd.txt is resolved under the web application's root through the
                    // current HttpContext, so this branch needs a live request context.
                    return 3;
                }
            }

            // The encrypted request.NewPW is passed as received; the decrypted pw is used only for
            // the two checks above.
            if (BaseInfoServ.ChangeOperPwd(request.OperId, request.NewPW))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// 账号登录
        /// </summary>
        /// <param name="OperId">店员编码</param>
        /// <param name="BranchId">门店ID</param>
        /// <returns></returns>
        [HttpGet]
        public OperatorEntity LoginUserFromInsertCache(string OperId, string BranchId)
        {
            // An empty entity means the login may go ahead. An entity carrying OperatorId and
            // BranchId means the account already holds a recent cache entry.
            OperatorEntity entity = new OperatorEntity();

            try
            {
                System.Web.Caching.Cache cache = System.Web.HttpRuntime.Cache;
                
                //按 [销售员ID]为key 存值   防止同一帐号再玻璃器上再次登入，
                string key = "LoginUser" + OperId;
                // The LoginUser key holds the BranchId with a 30-second sliding expiration and no
                // absolute expiration.
                if (cache[BaseUtil.VarToStr(key).Trim()] != null)
                {
                    string key1 = "LoginTime" + OperId;
                    //上次登录时间
                    DateTime OldTime = BaseUtil.VarToDate(cache[BaseUtil.VarToStr(key1).Trim()]);
                    // If the time stored under the LoginTime key is more than 50 seconds before
                    // now, the old entry is treated as stale: both keys are removed and LoginUser
                    // is stored again with the new BranchId. For example, a stored time 60 seconds
                    // old is replaced, while one 20 seconds old returns the cached branch.
                    if ((DateTime.Now - OldTime).TotalSeconds > 50)    //如果相差50秒以上认为是正常的   防止两台机器共用同一反帐号
                    {
                        cache.Remove(key);
                        cache.Remove(key1);
                        cache.Insert(key, BranchId, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromSeconds(30));
                    }
                    else
                    {
                        entity.OperatorId = OperId;
                        // BranchId is read from the cached LoginUser value, which is the branch
                        // that first took the entry, not the BranchId argument.
                        entity.BranchId = BaseUtil.VarToStr(cache[BaseUtil.VarToStr(key, "").Trim()]);
                    }
                }
                else
                {
                    // On a first login for this OperId, only the LoginUser key is written; this
                    // method does not set LoginTime.
                    cache.Insert(key, BranchId, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception err)
            {
                throw err;
            }

            return entity;
        }

        [HttpGet]
        /// <summary>
        /// 根据微信标识查询营业员
        /// </summary>
        /// <param name="WeixinId">微信标识</param>
        /// <returns></returns>
        public OperatorEntity SearchOperatorByWeixinId(string WeixinId)
        {
            List<OperatorEntity> LstRet = new List<OperatorEntity>();

            DataTable dt = BaseInfoServ.SearchOperatorByWeixinId(WeixinId);
            if (dt != null && dt.Rows.Count > 0)
            {
                LstRet = XmlSendResult.ToEntityList<OperatorEntity>(dt);
            }

            // When no row matches, a new empty OperatorEntity is returned. When several rows
            // match, only the first is returned.
            if (LstRet.Count <= 0)
            {
                return new OperatorEntity();
            }
            return LstRet[0];
        }

        /// <summary>
        /// 获取供应商业务员
        /// </summary>
        /// <param name="supplierId">供应商ID</param>
        /// <returns></returns>
        [HttpGet]
        public string GetSupplierSalesman(string supplierId)
        {
            return BaseInfoServ.GetSupplierSalesman(supplierId); ;
        }

        [HttpGet]
        public SyncListResponse<OperatorEntity> GetOperatorEntityList(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            SyncListResponse<OperatorEntity> result = new SyncListResponse<OperatorEntity>();
            // The service fills maxFlowId through out, and it is returned with the table 0 rows as
            // the new sync position. Table 0 is read without a check, so the service must return
            // at least one table.
            DataSet ds = BaseInfoServ.GetOperator(flowId, out maxFlowId, branchId);
            result.List = XmlSendResult.ToEntityList<OperatorEntity>(ds.Tables[0]);
            result.MaxFlowId = maxFlowId;

            return result;
        }

        [HttpGet]
        /// <summary>
        /// 收银员验证（手输操作员工号和密码进本系统时使用）
        /// </summary>
        /// <param name="OperId">操作员ID</param>
        /// <param name="Password">密码</param>
        /// <returns></returns>
        public string SelectOperId(string OperId, string Password)
        {
            // The service's string for the given id and password is returned unchanged.
            return BaseInfoServ.SelectOperId(OperId, Password);
        }  

        /// <summary>
        /// 获取有权限的操作员信息
        /// </summary>
        /// <param name="type">类型：0保存；1批审；2取消批审,3作废</param>
        /// <param name="branchId">门店ID</param>
        /// <param name="operId">操作员ID</param>
        /// <returns></returns>
        [HttpGet]
        public List<OperatorEntity> GetAuthOperatorByType(string type, string branchId, string operId)
        {
            List<OperatorEntity> LstRet = new List<OperatorEntity>();
            DataTable dt = BaseInfoServ.GetAuthOperatorByType(type, branchId, operId);
            if (dt != null && dt.Rows.Count > 0)
            {
                // When there are no rows, the list stays empty rather than null.
                LstRet = XmlSendResult.ToEntityList<OperatorEntity>(dt);
            }
            return LstRet;
        }

        #endregion
    }
}
