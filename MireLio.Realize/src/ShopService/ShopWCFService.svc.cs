/*
 * Serves the shop-side service contract by forwarding each call to BaseInfoServ, ShopSheetServ or
 * SendScaleServ. Where the contract expects typed lists, it turns the DataTable or DataSet results
 * into entities through XmlSendResult.ToEntityList. Many wrappers catch, log through
 * LogHelper.SetErrorLogAsync and rethrow, so callers still get the failure while a log record is
 * written. GetAllPOSTrancing and LoginUserFromInsertCache share state in the process-wide
 * HttpRuntime.Cache under the keys "LoginUser"+OperId and "LoginTime"+OperId, and use a 50-second
 * age rule to decide which branch currently holds an operator's login. ChangeOperPwd can run
 * weak-password checks on the decrypted password before it delegates, and it reports the outcome
 * as a numeric code.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using MireLio.Contract.IShopService;
using ElleRio.BaseInfo;
using System.Collections.Generic;
using System.Data;
using ElleRio.Sheet;
using MireLio.BLL.Shop;
using MireLio.Common;
using Quanerel.Core;
using LogConfig;
using System.ServiceModel.Channels;
using System.ServiceModel.Activation;//知识点 如果要能使用 aspNetCompatibilityEnabled true
using System.IO.Compression;
using MireLio.Realize.ErrorHandler;
using System.Text;




namespace MireLio.Realize.ShopService
{
    public partial class ShopWCFService : IShopWCFService
    {

        #region TranslateValue 私有方法 将返回值转换为业务实体实例的指定类型
        /// <summary>
        /// Converts a raw database value to the requested CLR type. For a non-nullable type, DBNull
        /// or null becomes a default: an empty string, 0, false, a fixed early sentinel date, or
        /// byte 0. For a nullable type it becomes null. Any type not listed is returned unchanged,
        /// DBNull included. Convert.* exceptions such as FormatException propagate. For example,
        /// int with "12" gives 12, and decimal? with DBNull gives null.
        /// </summary>
        private Object TranslateValue(Type valueType, object value)
        {
            //string
            if (valueType == typeof(string))
            {
                // DBNull.Value is a singleton, so comparing references here is enough to detect a
                // database null.
                if (value == DBNull.Value || value == null)
                {
                    return string.Empty;
                }
                else
                {
                    return BaseUtil.VarToStr(value);
                }
            }
            //double
            else if (valueType == typeof(double))
            {
                if (value == DBNull.Value || value == null)
                {
                    return 0d;
                }
                else
                {
                    return Convert.ToDouble(value);
                }
            }
            //decimal
            else if (valueType == typeof(decimal))
            {
                if (value == DBNull.Value || value == null)
                {
                    return 0m;
                }
                else
                {
                    return Convert.ToDecimal(value);
                }
            }
            //int
            else if (valueType == typeof(int))
            {
                if (value == DBNull.Value || value == null)
                {
                    return 0;
                }
                else
                {
                    return Convert.ToInt32(value);
                }
            }
            //bool
            else if (valueType == typeof(bool))
            {
                if (value != DBNull.Value && value != null)
                {
                    // Checks the text form against "N", "Y", "0" and "1" in that order, so "N"/"0"
                    // give false and "Y"/"1" give true. Any other value goes to Convert.ToBoolean,
                    // which accepts "True"/"False" text or numbers and throws FormatException on
                    // other text such as "yes".
                    return (BaseUtil.VarToStr(value) == "N" ? false : (BaseUtil.VarToStr(value) == "Y" ? true : (BaseUtil.VarToStr(value) == "0" ? false : (BaseUtil.VarToStr(value) == "1" ? true : Convert.ToBoolean(value)))));
                }
                else
                {
                    return false;
                }
            }
            //datetime
            else if (valueType == typeof(DateTime))
            {
                if (value == DBNull.Value || value == null)
                {
                    // Non-nullable DateTime columns use this fixed sentinel instead of
                    // DateTime.MinValue. Callers that test for an empty date must compare against
                    // this value.
                    return new DateTime(1900, 1, 1, 0, 0, 0);
                }
                else
                {
                    return Convert.ToDateTime(value);
                }
            }
            //byte
            else if (valueType == typeof(byte))
            {
                if (value == DBNull.Value || value == null)
                {
                    return (byte)0;
                }
                else
                {
                    return Convert.ToByte(value);
                }
            }
            //double?
            else if (valueType == typeof(double?))
            {
                if (value != DBNull.Value && value != null)
                {
                    return (double?)Convert.ToDouble(value);
                }
                else
                {
                    // Boxing an empty Nullable<T> gives a null reference, so the caller receives
                    // plain null, just as with the other nullable branches.
                    double? dt = null;
                    return dt;
                }
            }
            //decimal?
            else if (valueType == typeof(decimal?))
            {
                if (value != DBNull.Value && value != null)
                {
                    return (decimal?)Convert.ToDecimal(value);
                }
                else
                {
                    decimal? dt = null;
                    return dt;
                }
            }
            //int?
            else if (valueType == typeof(int?))
            {
                if (value != DBNull.Value && value != null)
                {
                    return (int?)Convert.ToInt32(value);
                }
                else
                {
                    int? dt = null;
                    return dt;
                }
            }
            //bool?
            else if (valueType == typeof(bool?))
            {
                if (value != DBNull.Value && value != null)
                {
                    return (bool?)(BaseUtil.VarToStr(value) == "N" ? false : (BaseUtil.VarToStr(value) == "Y" ? true : (BaseUtil.VarToStr(value) == "0" ? false : (BaseUtil.VarToStr(value) == "1" ? true : Convert.ToBoolean(value)))));
                }
                else
                {
                    bool? dt = null;
                    return dt;
                }
            }
            //datetime?
            else if (valueType == typeof(DateTime?))
            {
                if (value != DBNull.Value && value != null)
                {
                    return (DateTime?)Convert.ToDateTime(value);
                }
                else
                {
                    DateTime? dt = null;
                    return dt;
                }
            }
            //byte?
            else if (valueType == typeof(byte?))
            {
                if (value != DBNull.Value && value != null)
                {
                    return (byte?)Convert.ToByte(value);
                }
                else
                {
                    byte? dt = null;
                    return dt;
                }
            }
            else
            {
                // Types without a branch, for example long, Guid or byte[], are passed through
                // unconverted, and DBNull stays DBNull.
                return value;
            }
        }
        #endregion

        #region 服务器日期
        /// <summary>
        /// 服务器日期
        /// </summary>
        /// <returns></returns>
        public DateTime GetServerDateTime()
        {
            // Stays empty unless BaseInfoServ returns a value, and the empty case maps to new
            // DateTime(), which is DateTime.MinValue.
            string date = "";
            try
            {
                date = BaseInfoServ.GetServerDateTime();
            }
            catch (Exception ex)
            {
                // Logs asynchronously and then rethrows, so the caller still sees the failure.
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            // DateTime.Parse runs outside the try, so a non-empty string it cannot parse throws
            // without being logged here. Parsing follows the server's current culture.
            if (date != "")
                return DateTime.Parse(date);
            else
                return new DateTime();
        }
        #endregion

        #region 会员卡基本服务
        /// <summary>
        /// 换卡业务
        /// </summary>
        /// <returns></returns>
        public int ChangeVipCard(string NewVipId, string OldVipId, string DispenseBranch, string OperId, string Poundage, string DutyTime)
        {
            // Passes straight through. The int result is BaseInfoServ's status code, and
            // exceptions reach the caller without being logged here.
            return BaseInfoServ.ChangeVipCard(NewVipId, OldVipId, DispenseBranch, OperId, Poundage, DutyTime);
        }

        /// <summary>
        /// 合并卡业务
        /// </summary>
        /// <returns></returns>
        public int MergeVipCard(string MainVipId, string MainVipBalance, string ChildVipIds, string BranchId, string OperId, string DutyTime)
        {
            return BaseInfoServ.MergeVipCard(MainVipId, MainVipBalance, ChildVipIds, BranchId, OperId, DutyTime);
        }

        /// <summary>
        /// MakeLost and DeLost below take the same arguments and both return BaseInfoServ's bool
        /// unchanged.
        /// </summary>
        public bool MakeLost(string vipId, string OperId, string BranchId, string Reason)
        {
            return BaseInfoServ.MakeLost(vipId, OperId, BranchId, Reason);
        }

        public bool DeLost(string vipId, string OperId, string BranchId, string Reason)
        {
            return BaseInfoServ.DeLost(vipId, OperId, BranchId, Reason);
        }

        /// <summary>
        /// Every out value is assigned by BaseInfoServ.UploadPaidVip and handed back to the client
        /// as it is.
        /// </summary>
        public bool UploadPaidVip(VipMEntity vip, string operId, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds)
        {
            return BaseInfoServ.UploadPaidVip(vip, operId, out  VipReturnAmt, out  VipFinalAmt, out VipReturnIntegral, out  VipFinalIntegral, out VipGiftTicketIds);
        }

        /// <summary>
        /// All ten out values come from BaseInfoServ.OpenVipCard. The unprefixed five and the
        /// Vip-prefixed five are separate outputs of that one call and must stay in the same order
        /// as its signature.
        /// </summary>
        public bool OpenVipCard(VipMEntity Vip, string PaidFlag, string operId, out double ReturnAmt, out double FinalAmt, out double ReturnIntegral, out double FinalIntegral, out string GiftTicketIds, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds)
        {
            return BaseInfoServ.OpenVipCard(Vip, PaidFlag, operId, out ReturnAmt, out FinalAmt, out ReturnIntegral, out FinalIntegral, out GiftTicketIds, out VipReturnAmt, out VipFinalAmt, out VipReturnIntegral, out VipFinalIntegral, out VipGiftTicketIds);
        }

        /// <summary>
        /// Takes the same arguments and outs as OpenVipCard, but returns the resulting VipMEntity
        /// instead of a bool.
        /// </summary>
        public VipMEntity OpenNoneMatterCard(VipMEntity Vip, string PaidFlag, string operId, out double ReturnAmt, out double FinalAmt, out double ReturnIntegral, out double FinalIntegral, out string GiftTicketIds, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds)
        {
            return BaseInfoServ.OpenNoneMatterCard(Vip, PaidFlag, operId, out ReturnAmt, out FinalAmt, out ReturnIntegral, out FinalIntegral, out GiftTicketIds, out VipReturnAmt, out VipFinalAmt, out VipReturnIntegral, out VipFinalIntegral, out VipGiftTicketIds);
        }

        /// <summary>
        /// 增加POS机和经理操作的判断
        /// </summary>
        /// <param name="LastDateTime"></param>
        /// <returns></returns>
        public bool GetOverAlllimitFlag(string LastDateTime)
        {
            return BaseInfoServ.GetOverAlllimitFlag(LastDateTime);
        }

        /// <summary>
        /// Returns BaseInfoServ's trancing data and, through BranchId, the branch that holds this
        /// operator's login. If there is no cache entry, the caller's branch is registered. If the
        /// entry is the caller's own, its LoginTime is refreshed. If the entry is another branch's,
        /// the caller takes over only when LoginTime is more than 50 seconds old. Otherwise the
        /// other branch is reported. Any exception is swallowed, including one from the first
        /// GetAllPOSTrancing call. Execution then falls to the end, which reports PosBranchId and
        /// calls GetAllPOSTrancing once more.
        /// </summary>
        public string GetAllPOSTrancing(string LastDateTime, string OperId, string PosBranchId, out string MaxDateTime, out string BranchId)
        {
            #region 是否POS机和经理同时在线上
            try
            {
                // HttpRuntime.Cache is application-wide. It is shared by all requests and by
                // LoginUserFromInsertCache, which reads and writes the same keys.
                System.Web.Caching.Cache cache = System.Web.HttpRuntime.Cache;
                string strLoginUser = "LoginUser" + OperId;
                string strLoginTime = "LoginTime" + OperId;

                string posBranchId = PosBranchId;
                if (cache[strLoginUser.Trim().VarToStr()] != null)
                {
                    string loginUser = cache[strLoginUser.Trim().VarToStr()].VarToStr();
                    if (loginUser != PosBranchId)
                    {
                        // Worked example: the stored branch is "02" and the caller is "01". If
                        // LoginTime is 60 seconds old, 60 > 50 and "01" takes the entry. If it is
                        // 20 seconds old, the caller is told "02".
                        DateTime LoginTime = cache[strLoginTime.Trim().VarToStr()].VarToDate();
                        //只有在超过极限时间为经理优先，否则就是有POS存在就是有POS优先
                        if ((DateTime.Now - LoginTime).TotalSeconds > 50)
                        {
                            //删除原来的以前的登陆帐套缓存
                            cache[strLoginUser.Trim().VarToStr()] = PosBranchId;
                            // The Cache indexer setter stores the value without the 30-second
                            // sliding expiry that Insert gives, so after a takeover the entry no
                            // longer ages out on its own.
                            posBranchId = PosBranchId;
                        }
                        else posBranchId = loginUser;
                    }
                    else
                    {
                        // The owning branch refreshes LoginTime on every call. Its age stays
                        // small, so another branch cannot take over while these polls continue.
                        if (cache[strLoginTime.Trim().VarToStr()] != null)
                        {
                            cache[strLoginTime.Trim().VarToStr()] = DateTime.Now.VarToStr();
                        }
                        else
                        {
                            //重新插入登录时间，解决出现长连接30秒自动消失的问题
                            cache.Insert(strLoginTime, DateTime.Now.VarToStr(), null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromSeconds(30));
                        }
                        // The owning branch's calls also keep the LoginUser entry's sliding expiry
                        // from running out.
                        posBranchId = loginUser;
                    }
                }
                else
                {
                    // The first call for an operator registers the caller's branch with a
                    // 30-second sliding expiry. LoginTime is not written here; the next call from
                    // the same branch inserts it.
                    cache.Insert(strLoginUser, posBranchId, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromSeconds(30));
                }
                // BranchId is set before the data call so that the out parameter is assigned on
                // the success path.
                BranchId = posBranchId;

                return BaseInfoServ.GetAllPOSTrancing(LastDateTime, out MaxDateTime);
            }
            catch (Exception)
            {
            }
            BranchId = PosBranchId;
            return BaseInfoServ.GetAllPOSTrancing(LastDateTime, out MaxDateTime);
            #endregion
        }

        /// <summary>
        /// 登录检查双机帐套问题
        /// </summary>
        /// <param name="OperId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public OperatorEntity LoginUserFromInsertCache(string OperId, string BranchId)
        {
            // Returns an empty OperatorEntity when the login may proceed: either no entry existed,
            // or the entry was older than 50 seconds and was replaced by BranchId. It returns
            // OperatorId and the cached BranchId when a younger entry exists. That cached branch
            // is not compared with the caller's, so the caller's own recent entry also produces a
            // filled result.
            OperatorEntity localOperator = new OperatorEntity();
            try
            {
                System.Web.Caching.Cache cache = System.Web.HttpRuntime.Cache;
                string strLoginUser = "LoginUser" + OperId;
                if (cache[strLoginUser.Trim().VarToStr()] != null)
                {
                    string strLoginTime = "LoginTime" + OperId;
                    // The age is measured from the LoginTime that GetAllPOSTrancing keeps
                    // refreshing for the owning branch.
                    DateTime LoginTime = cache[strLoginTime.Trim().VarToStr()].VarToDate();
                    //只有在超过极限时间为经理优先，否则就是有POS存在就是有POS优先
                    if ((DateTime.Now - LoginTime).TotalSeconds > 50)
                    {
                        // Both keys are removed before the new branch is registered. LoginTime
                        // stays absent until GetAllPOSTrancing inserts it again.
                        cache.Remove(strLoginUser);
                        cache.Remove(strLoginTime);
                        cache.Insert(strLoginUser, BranchId, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromSeconds(30));
                    }
                    else
                    {
                        localOperator.OperatorId = OperId;
                        localOperator.BranchId = cache[strLoginUser.Trim().VarToStr("")].VarToStr();
                    }
                }
                else
                {
                    cache.Insert(strLoginUser, BranchId, null, System.Web.Caching.Cache.NoAbsoluteExpiration, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception ex)
            {
                // Rethrows without logging, unlike the BaseInfoServ wrappers that call LogHelper
                // first.
                throw ex;
            }
            return localOperator;
        }

        /// <summary>
        /// 退卡
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="deposit"></param>
        /// <param name="balanceAmt"></param>
        /// <param name="returnPayAmt"></param>
        /// <param name="integral"></param>
        /// <param name="totalConsAmt"></param>
        /// <param name="operId"></param>
        /// <param name="operBranchId"></param>
        /// <returns></returns>
        public bool ReturnCard(string vipId, double deposit, double balanceAmt, double returnPayAmt, double integral, double totalConsAmt, string operId, string operBranchId, string DutyTime)
        {
            return BaseInfoServ.ReturnCard(vipId, deposit, balanceAmt, returnPayAmt, integral, totalConsAmt, operId, operBranchId, DutyTime);
        }

        /// <summary>
        /// Only the first row is used. When nothing is found, a new empty VipPhotoEntity is
        /// returned instead of null, so callers must check its fields.
        /// </summary>
        public VipPhotoEntity GetVipPhotoInfo(string VipId)
        {
            List<VipPhotoEntity> entityList = new List<VipPhotoEntity>();
            DataTable dt = BaseInfoServ.GetVipPhotoInfo(VipId);
            if (dt != null && dt.Rows.Count > 0) entityList = MireLio.Common.XmlSendResult.ToEntityList<VipPhotoEntity>(dt);
            if (entityList.Count > 0) return entityList[0];
            else return new VipPhotoEntity();
        }

        public bool DeleteVipPhotoInfo(string VipId)
        {
            return BaseInfoServ.DeleteVipPhotoInfo(VipId);
        }

        /// <summary>
        /// Despite its name, the VipId parameter carries the whole photo entity given to
        /// BaseInfoServ.
        /// </summary>
        public bool InsertVipPhotoInfo(VipPhotoEntity VipId)
        {
            return BaseInfoServ.InsertVipPhotoInfo(VipId);
        }

        /// <summary>
        /// The byte array is passed on unchanged together with the entity.
        /// </summary>
        public bool UpdateVipPhotoInfo(VipPhotoEntity vipPhoto, byte[] str)
        {
            return BaseInfoServ.UpdateVipPhotoInfo(vipPhoto, str);
        }

        /// <summary>
        /// 更新会员对应的客流标识
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="faceId"></param>
        /// <returns></returns>
        public bool UpdateVipFaceId(string vipId, string faceId)
        {
            return BaseInfoServ.UpdateVipFaceId(vipId, faceId);
        }
        #endregion

        #region 销售数据更新

        /// <summary>
        /// 获取可以上传的实体List的最大流水号
        /// </summary>
        /// <param name="rndSeed">没啥用</param>
        /// <param name="branchId">分店Id值，为-1获取总店的流水号，否则获取相应分店的流水号</param>
        /// <returns>Dictionary<string,int>[实体名，设置起始流水号] 设置起始流水号与实体最大流水号之间的数据表示将上传</returns>
        public Dictionary<string, int> GetEntityListMaxFlowIds(string rndSeed, string branchId, string key)
        {
            // Builds a map from entity name to maximum flow id out of the first table's EntityName
            // and MaxFlowId columns. Duplicate names keep the first row's value. If the DataSet
            // has no tables, Tables[0] throws, and that exception is logged and rethrown.
            Dictionary<string, int> dic = new Dictionary<string, int>();
            try
            {
                DataSet ds = ShopSheetServ.GetEntityListMaxFlowIds(branchId);
                if (ds != null && ds.Tables != null)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        string entityName = BaseUtil.VarToStr(dr["EntityName"]);
                        int flowId = -1;
                        // TryParse writes 0 when it fails, so a null or non-numeric MaxFlowId is
                        // stored as 0. For example, rows ("A","120") and ("A","130") produce
                        // {A:120}.
                        int.TryParse(BaseUtil.VarToStr(dr["MaxFlowId"]), out flowId);
                        if (!dic.ContainsKey(entityName))
                        {
                            dic.Add(entityName, flowId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return dic;
        }

        /// <summary>
        /// This is an explicit interface implementation, so it can only be called through
        /// IShopWCFService. A null table gives an empty list, and an empty table is still handed to
        /// ToEntityList.
        /// </summary>
        List<RetailEntityS> IShopWCFService.GetVipConsumeDetailEntity(string VipId, string begindate, string EndDate, string BranchId, string OperId)
        {
            List<RetailEntityS> entityList = new List<RetailEntityS>();
            DataTable dt = BaseInfoServ.GetVipConsumeDetailEntity(VipId, begindate, EndDate, BranchId, OperId);
            if (dt != null)
            {
                entityList = MireLio.Common.XmlSendResult.ToEntityList<RetailEntityS>(dt);

            }
            return entityList;
        }

        /// <summary>
        /// Also explicit. An empty list is returned unless the table has at least one row.
        /// </summary>
        List<VipCashFlowEntity> IShopWCFService.GetVipCashFlow(string BeginDate, string EndDate, string operId, string VipId)
        {
            List<VipCashFlowEntity> entityList = new List<VipCashFlowEntity>();
            DataTable dt = BaseInfoServ.GetVipCashFlow(BeginDate, EndDate, operId, VipId);
            if (dt != null && dt.Rows.Count > 0)
            {
                entityList = MireLio.Common.XmlSendResult.ToEntityList<VipCashFlowEntity>(dt);

            }
            return entityList;
        }

        public bool ChangeVipPwd(string vipId, string newPW)
        {
            return BaseInfoServ.ChangeVipPwd(vipId, newPW);
        }

        /// <summary>
        /// Return codes are 1 when BaseInfoServ saves the password, 0 when it reports failure, 2
        /// when the decrypted password fails StrUtil.IsWeakPwd, and 3 when it matches the filter
        /// file. Codes 2 and 3 are only possible when BaseInfoServ.IsWeakPwd turns the checks on.
        /// </summary>
        public int ChangeOperPwd(string OperId, string newPW)
        {
            if (BaseInfoServ.IsWeakPwd())//判断是否检查弱口令
            {
                // The password arrives encrypted and is decrypted only for the checks. The
                // still-encrypted newPW is what goes to BaseInfoServ.ChangeOperPwd.
                var newPwDecrypt = StreamUtil.Decrypt(newPW, "CHANGEME");

                if (StrUtil.IsWeakPwd(newPwDecrypt))
                {
                    return 2;//记忆符合连续
                }

                // The file is looked up in the application root through HttpContext.Current. That
                // context is only available when the service runs with ASP.NET compatibility, as
                // the using note above points out.
                var filterPwdName = System.Web.HttpContext.Current.Server.MapPath("~/") + "filterPwd.txt";
                if (StrUtil.IsFilterPwd(newPwDecrypt, filterPwdName))
                {
                    return 3;//排除的简单密码及生日密码
                }
            }

            if (BaseInfoServ.ChangeOperPwd(OperId, newPW)) return 1;
            else return 0;
        }

        public bool ValidateUnDepositItem(string SchemeId, string BranchId, string VipId)
        {
            return BaseInfoServ.ValidateUnDepositItem(SchemeId, BranchId, VipId);
        }

        /// <summary>
        /// Returns an empty list when there are no rows. Failures are logged and rethrown.
        /// </summary>
        public List<VipConsumeItemEntity> GetVipConsumeItem(string VipId)
        {
            try
            {
                List<VipConsumeItemEntity> dtItem = new List<VipConsumeItemEntity>();
                DataTable dt = BaseInfoServ.GetVipConsumeItem(VipId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dtItem = MireLio.Common.XmlSendResult.ToEntityList<VipConsumeItemEntity>(dt);
                }
                return dtItem;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 获取无实物卡分店授权列表
        /// </summary>
        /// <param name="flowId">POS机获取的最大起始流水号</param>
        /// <param name="maxFlowId">返回数据中最大的流水号</param>
        /// <param name="key">加密的Key</param>
        /// <param name="branchId">总店获取设-1</param>
        /// <returns></returns>
        public List<NoneMatterCardBranchVipEntity> GetNoneMatterCardBranchVip(int flowId, out int maxFlowId, string key, string branchId)
        {
            // maxFlowId is assigned by BaseInfoServ.GetNoneMatterCardBranchVip. If it throws, the
            // exception is rethrown, so the out parameter never has to be set here. Only the first
            // table is converted.
            List<NoneMatterCardBranchVipEntity> entityList = new List<NoneMatterCardBranchVipEntity>();
            try
            {
                entityList = MireLio.Common.XmlSendResult.ToEntityList<NoneMatterCardBranchVipEntity>(BaseInfoServ.GetNoneMatterCardBranchVip(flowId, out maxFlowId).Tables[0]);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

            return entityList;
        }

        /// <summary>
        /// Passes straight through and returns BaseInfoServ's status code.
        /// </summary>
        public int ChangeVipCardByBak(string NewVipId, string OldVipId, string Integral, string DispenseBranch, string OperId, string BalanceAmt, string Num1)
        {
            return BaseInfoServ.ChangeVipCardByBak(NewVipId, OldVipId, Integral, DispenseBranch, OperId, BalanceAmt, Num1);
        }

        /// <summary>
        /// 同步加密后的会员余额到账上，并修复对应的异常直到加密后的余额和会员数据中的余额相同
        /// </summary>
        /// <param name="vipId">会员编号</param>
        /// <param name="Balance">加密后的会员余额,和传进来的会员扣除的金额返回给界面</param>
        /// <param name="Ebalance">加密后需要同步到账上的余额，其首次获取的时间的依据也是插入退卡签单对应的</param>
        public void UpdateVipBalanceByIC(string vipId, double Balance, string Ebalance)
        {
            // No result comes back to the caller. Any failure surfaces only as an exception from
            // BaseInfoServ.
            BaseInfoServ.UpdateVipBalanceByIC(vipId, Balance, Ebalance);
        }

        /// <summary>
        /// 取得收银员对账
        /// </summary>
        /// <param name="OperId">登录员操作编号</param>
        /// <param name="BeginDate">开始日期</param>
        /// <param name="EndDate">结束日期</param>
        /// <param name="BranchId">小票打印时，该参数会传入总店Id对应的aaes数据</param>
        /// <returns></returns>
        public DataTable GetCashStatistics(string OperId, string BeginDate, string EndDate, string BranchId)
        {
            // The empty table is only a starting value. On success it is replaced by
            // BaseInfoServ's table, and on failure the exception is logged and rethrown, so the
            // empty table is never returned.
            DataTable dt = new DataTable();
            try
            {
                dt = BaseInfoServ.GetCashStatistics(OperId, BeginDate, EndDate, BranchId);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// 获取不同收银员的营业日对账数据
        /// </summary>
        /// <param name="OperId">收银员</param>
        /// <param name="BeginDate">开始时间</param>
        /// <param name="EndDate">结束时间</param>
        /// <param name="BranchId">分店号码</param>
        public DataTable GetCashierDaysum(string OperId, string BeginDate, string EndDate, string BranchId)
        {
            // Follows the same log-and-rethrow pattern as GetCashStatistics.
            DataTable dt = new DataTable();
            try
            {
                dt = BaseInfoServ.GetCashierDaysum(OperId, BeginDate, EndDate, BranchId);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Same pattern: the result is BaseInfoServ's table, and any exception is logged and then
        /// rethrown.
        /// </summary>
        public DataTable GetVipChangeFlow(string VipId, string BeginDate, string EndDate, string BranchId, string OperId)
        {
            DataTable dt = new DataTable();
            try
            {
                dt = BaseInfoServ.GetVipChangeFlow(VipId, BeginDate, EndDate, BranchId, OperId);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return dt;
        }


        /// <summary>
        /// 按分类汇总
        /// </summary>
        /// <param name="OperId">登录员</param>
        /// <param name="CashierId">收银员</param>
        /// <param name="BeginDate">开始日期</param>
        /// <param name="EndDate">结束日期</param>
        /// <param name="BranchId">分记账套号</param>
        /// <returns></returns>
        public DataTable GetSaleSum(string OperId, string CashierId, string BeginDate, string EndDate, string BranchId)
        {
            // Passes CashierId and OperId separately to BaseInfoServ.GetSaleSum, using the same
            // log-and-rethrow pattern.
            DataTable dt = new DataTable();
            try
            {
                dt = BaseInfoServ.GetSaleSum(OperId, CashierId, BeginDate, EndDate, BranchId);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// 按分类汇总（按营业员）
        /// </summary>
        /// <param name="OperId">登录员</param>
        /// <param name="CashierId">收银员</param>
        /// <param name="BeginDate">开始日期</param>
        /// <param name="EndDate">结束日期</param>
        /// <param name="BranchId">分记账套号</param>
        /// <returns></returns>
        public DataTable GetSaleSumByAssistant(string OperId, string CashierId, string BeginDate, string EndDate, string BranchId)
        {
            // Same pattern as GetSaleSum, with the grouping by assistant done in BaseInfoServ.
            DataTable dt = new DataTable();
            try
            {
                dt = BaseInfoServ.GetSaleSumByAssistant(OperId, CashierId, BeginDate, EndDate, BranchId);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// 会员购买商品验证
        /// </summary>
        public int ValidateVipRetailByItem(string VipId, string ItemId)
        {
            // The int meaning is defined by BaseInfoServ.ValidateVipRetailByItem, and exceptions
            // propagate without logging.
            return BaseInfoServ.ValidateVipRetailByItem(VipId, ItemId);
        }

        /// <summary>
        /// 获取会员每天购买此商品的数量
        /// </summary>
        public int GetVipConsumeItemDaySum(string VipId, string ItemId)
        {
            // Returns BaseInfoServ's count for this member and item unchanged.
            return BaseInfoServ.GetVipConsumeItemDaySum(VipId, ItemId);
        }

        public int GetVipTimesOnRechargeScheme(string VipId, string ItemId)
        {
            // Passes through to BaseInfoServ without any logging.
            return BaseInfoServ.GetVipTimesOnRechargeScheme(VipId, ItemId);
        }

        /// <summary>
        /// 获取Mssql中的商品类
        /// 2012-04-19 还款保存(未修正)
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public DataTable GetItemClsFromMssql(int flowId, string key)
        {
            // The result comes entirely from SendScaleServ.GetItemClsFromMssql, which takes no
            // arguments.
            return MireLio.BLL.SendScale.SendScaleServ.GetItemClsFromMssql();
        }

        /// <summary>
        /// 获取Mssql中的商品明细(无效促销)
        /// 2012-04-19 还款保存(未修正)
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        public DataTable GetItemPluFromMssqlNoAvailPromotionPrice(int flowId, string key, string whereOfItemClsId = null, string branchId = "-1")
        {
            // Forwards only whereOfItemClsId and branchId. branchId defaults to "-1", the value
            // other methods here document for head office.
            return MireLio.BLL.SendScale.SendScaleServ.GetItemPluFromMssqlNoAvailPromotionPrice(whereOfItemClsId, branchId);
        }

        /// <summary>
        /// 获取Mssql中的商品明细(有效促销)
        /// 2012-04-19 还款保存(未修正)
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        public DataTable GetItemPluFromMssql(int flowId, string key, string whereOfItemClsId = null, string branchId = "-1")
        {
            // Same forwarding as the no-promotion version, but calls the SendScaleServ method that
            // includes valid promotions.
            return MireLio.BLL.SendScale.SendScaleServ.GetItemPluFromMssql(whereOfItemClsId, branchId);
        }

        /// <summary>
        /// 获取Mssql中的商品秤标识分隔
        /// 2012-04-19 还款保存(未修正)
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        /// <returns>每6个Byte代表一个BarcodeMark</returns>
        public string GetFreshSendScalesSpecialPriceFromMssql(int flowId, string key)
        {
            // SendScaleServ.GetFreshSendScalesSpecialPriceFromMssql produces the string; no
            // argument is passed to it.
            return MireLio.BLL.SendScale.SendScaleServ.GetFreshSendScalesSpecialPriceFromMssql();
        }

        /// <summary>
        /// 获取Mssql中的商品秤标识分隔
        /// 2012-04-19 还款保存(未修正)
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        /// <returns>每6个Byte代表一个BarcodeMark</returns>
        public string BarcodeMarkFormMssql(int flowId, string key)
        {
            // The marker string comes from SendScaleServ.BarcodeMarkFormMssql as it is.
            return MireLio.BLL.SendScale.SendScaleServ.BarcodeMarkFormMssql();
        }

        /// <summary>
        /// 从Mssql中获取Item_Branch的ID
        /// 2012-04-19 还款保存(未修正)
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public DataTable GetBranchOfItemFromMssql(int flowId, string key)
        {
            // The table comes from SendScaleServ.GetBranchOfItemFromMssql without arguments.
            return MireLio.BLL.SendScale.SendScaleServ.GetBranchOfItemFromMssql();
        }

        /// <summary>
        /// 根据条码获取Mssql中的商品明细(无效促销)
        /// 2012-04-19 还款保存(未修正)
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        /// <param name="barcode"></param>
        public DataTable GetItemPluFromMssqlNoAvailPromotionPriceByBarcode(int flowId, string key, string barcode, string whereOfItemClsId = null, string branchId = "-1")
        {
            // The barcode is forwarded first, followed by the same optional class filter and
            // branch as the non-barcode variant.
            return MireLio.BLL.SendScale.SendScaleServ.GetItemPluFromMssqlNoAvailPromotionPriceByBarcode(barcode, whereOfItemClsId, branchId);
        }

        /// <summary>
        /// 根据条码获取Mssql中的商品明细(有效促销)
        /// 2012-04-19 还款保存(未修正)
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        /// <param name="barcode"></param>
        public DataTable GetItemPluFromMssqlByBarcode(int flowId, string key, string barcode, string whereOfItemClsId = null, string branchId = "-1")
        {
            // Same argument order as the no-promotion barcode variant.
            return MireLio.BLL.SendScale.SendScaleServ.GetItemPluFromMssqlByBarcode(barcode, whereOfItemClsId, branchId);
        }

        public DataTable IsExistsItem(int flowId, string key, string itemId)
        {
            // Returns SendScaleServ's table, and the caller judges existence from its rows.
            return MireLio.BLL.SendScale.SendScaleServ.IsExistsItem(itemId);
        }
        #endregion

        #region POS销售数据
        /// <summary>
        /// 获取会员可兑换积分计算
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="branchId"></param>
        /// <param name="vipClsId"></param>
        /// <param name="integral"></param>
        /// <returns></returns>
        public DataTable GetVipIntegralChange(string vipId, string branchId, string vipClsId, double integral)
        {
            // ShopSheetServ wrappers in this region rethrow without calling LogHelper, so these
            // failures are not logged at this layer.
            try
            {
                return ShopSheetServ.GetVipIntegralChange(vipId, branchId, vipClsId, integral);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 根据单号返回零售退补单
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="branchs"></param>
        /// <returns></returns>
        public DataTable GetReturnMoneyById(string SheetId, string branchs)
        {
            try
            {
                // The branchs value is forwarded unchanged to ShopSheetServ.
                return ShopSheetServ.GetReturnMoneyById(SheetId, branchs);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 根据单号返回零售定金单
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="branchs"></param>
        /// <returns></returns>
        public DataTable GetRetailIndentEntityById(string SheetId, string branchs)
        {
            try
            {
                // Same rethrow-only pattern as GetReturnMoneyById.
                return ShopSheetServ.GetRetailIndentEntityById(SheetId, branchs);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 根据单号返回交货单
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="branchs"></param>
        /// <returns></returns>
        public DataTable GetDeliveryNoteEntryById(string SheetId, string branchs)
        {
            try
            {
                // Same rethrow-only pattern, and branchs is forwarded unchanged.
                return ShopSheetServ.GetDeliveryNoteEntryById(SheetId, branchs);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 根据会员积分获取可换价值指定积分商品
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="branchId"></param>
        /// <param name="vipClsId"></param>
        /// <param name="integral"></param>
        /// <param name="strWhere"></param>
        /// <param name="itemBrandId"></param>
        /// <param name="itemClsId"></param>
        /// <returns></returns>
        public DataTable GetGiftByIntegralExchange(string vipId, string branchId, string vipClsId, double integral, string strWhere, string itemBrandId, string itemClsId)
        {
            try
            {
                // All seven arguments go to ShopSheetServ unchanged. strWhere, itemBrandId and
                // itemClsId are passed as given.
                return ShopSheetServ.GetGiftByIntegralExchange(vipId, branchId, vipClsId, integral, strWhere, itemBrandId, itemClsId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 会员积分换购指定积分商品
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="branchId"></param>
        /// <param name="integral"></param>
        /// <param name="giftList"></param>
        /// <returns></returns>
        public bool IntegralExchange(string branchId, string vipId, double integral, string operId, List<IntegralExchangeEntryEntity> giftList, out List<string> list, bool IsYs = false)
        {
            // The out list is filled by ShopSheetServ.IntegralExchange. IsYs defaults to false
            // when the caller leaves it out.
            return ShopSheetServ.IntegralExchange(branchId, vipId, integral, operId, giftList, out list, IsYs);
        }

        public bool IntegralTransfer(string branchId, string vipId, double integral, double TransAmt, string TransFlag, string EncryBalance, string operId)
        {
            // Passes the encrypted balance text through unchanged, with no logging.
            return ShopSheetServ.IntegralTransfer(branchId, vipId, integral, TransAmt, TransFlag, EncryBalance, operId);
        }

        /// <summary>
        /// 获取会员充值单
        /// 2012-12-11 还款保存
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<VipRechargeSynEntity> GetVipRechargeSynEntityFromBranch(string rndSeed, string branchId, string key)
        {
            // Converts only the first table. A null DataSet gives an empty list.
            List<VipRechargeSynEntity> entityList = new List<VipRechargeSynEntity>();

            try
            {
                DataSet ds = ShopSheetServ.GetVipRecharge(branchId);
                if (ds != null && ds.Tables != null)
                {
                    entityList = MireLio.Common.XmlSendResult.ToEntityList<VipRechargeSynEntity>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

            return entityList;
        }

        /// <summary>
        /// 上传会员充值单集合,拆分处理,拿总公司的流水，插入到会员充值与会员积分缓存表中
        /// </summary>
        /// <param name="list">会员充值单集合</param>
        /// <param name="key">验证key 未知 是否存在</param>
        /// <returns></returns>
        public List<VipRechargeEntity> InsertVipRechargeEntitys(List<VipRechargeEntity> list, string key)
        {
            // ShopSheetServ reports duplicate flow or sheet ids through the ref list. If any
            // exist, the whole call fails: retList is dropped and an exception lists each
            // duplicate on its own line, after which it is logged and rethrown like any other
            // error.
            try
            {
                // Starts as null because it is passed by ref. Staying null or coming back empty
                // both mean no duplicates.
                List<string> duplicateFlowIdSheetIdList = null;
                List<VipRechargeEntity> retList = ShopSheetServ.InsertVipRechargeEntitys(list, ref duplicateFlowIdSheetIdList);
                if (duplicateFlowIdSheetIdList != null && duplicateFlowIdSheetIdList.Count > 0)
                {
                    StringBuilder duplicateSb = new StringBuilder();
                    duplicateFlowIdSheetIdList.ForEach(t => duplicateSb.AppendLine(t));
                    throw new Exception(string.Format("会员充值单存在重复产生的流水单号:{0}{1}", Environment.NewLine, duplicateSb));
                }
                return retList;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 上传会员充值单
        /// </summary>
        /// <param name="list"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<VipRechargeEntity> InsertVipRechargeEntity(List<VipRechargeEntity> list, string key)
        {
            // Uses the same duplicate handling as InsertVipRechargeEntitys, but delegates to the
            // single-form ShopSheetServ.InsertVipRechargeEntity.
            try
            {
                List<string> duplicateFlowIdSheetIdList = null;
                List<VipRechargeEntity> retList = ShopSheetServ.InsertVipRechargeEntity(list, ref duplicateFlowIdSheetIdList);
                if (duplicateFlowIdSheetIdList != null && duplicateFlowIdSheetIdList.Count > 0)
                {
                    StringBuilder duplicateSb = new StringBuilder();
                    duplicateFlowIdSheetIdList.ForEach(t => duplicateSb.AppendLine(t));
                    throw new Exception(string.Format("会员充值单存在重复产生的流水单号:{0}{1}", Environment.NewLine, duplicateSb));
                }
                return retList;
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 获取会员分类分店授权表
        /// 2012-04-19 还款保存(未修正)
        /// </summary>
        /// <returns></returns>
        public List<VipClsBranchGrantEntity> GetVipClsBranchGrantEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            // Follows the same pattern as GetNoneMatterCardBranchVip: maxFlowId comes from
            // BaseInfoServ, only the first table is converted, and failures are logged and
            // rethrown.
            List<VipClsBranchGrantEntity> entityList = new List<VipClsBranchGrantEntity>();

            try
            {
                entityList = MireLio.Common.XmlSendResult.ToEntityList<VipClsBranchGrantEntity>(BaseInfoServ.GetVipClsBranchGrant(flowId, out maxFlowId).Tables[0]);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

            return entityList;
        }
        #endregion
    }

}
