/*
 * Exposes a WCF service for OSS customer and user records. Each operation is a thin wrapper: it
 * hands its arguments to the static OSSServ business layer and returns the result, converted to
 * entity lists where a DataSet comes back. Every operation except GetSerialInfo first requires
 * EncryptStr to equal StreamUtil.GetServicePass(SerialNo), so callers must send the serial
 * together with the pass derived from it. InsertCustomerEntity is the only operation with real
 * logic. It fetches the serial's record through a channel built for the IOSSWCFService contract,
 * derives a product name and software type from the serial prefix, and inserts one customer.
 * Failures are logged asynchronously and rethrown to the caller.
 */
using Quanerel.Core;
using ElleRio.BaseInfo;
using MireLio.BLL.OSS;
using MireLio.Common;
using MireLio.Contract;
using MireLio.Contract.IOSSService;
using LogConfig;
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel.Activation;

namespace MireLio.Realize.OSSService
{
    /// <summary>
    /// Allowed lets the service be hosted whether or not ASP.NET compatibility mode is switched on
    /// in the hosting configuration.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class OSSWCFService : IOSSWCFService
    {

        /// <summary>
        /// 获取序列号信息
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <returns></returns>
        public DataSet GetSerialInfo(string SerialNo)
        {
            DataSet ds = new DataSet();
            try
            {
                // Unlike the other operations, there is no pass check here; the serial goes
                // straight to the business layer.
                ds = OSSServ.GetSerialInfo(SerialNo);
            }
            catch (Exception ex)
            {
                // Logging is asynchronous and does not stop the exception; the rethrow below still
                // sends it to the WCF caller. The same pattern closes every method in this class.
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// 根据客户端序列号在OSS服务器上产生一个对应的终端客户信息
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <returns>返回是属于哪个产品线的终端客户</returns>
        public string InsertCustomerEntity(string ProductId, string SerialNo, string CustomerName, string ServerSideVersion, string EncryptStr)
        {
            string ProductName = "未知";//产品名称
            // Stays "0" except on two paths. A "C" serial that starts with neither "CWD" nor "C6"
            // sets it to "1", and so does a "C6" serial in the two-character switch.
            string SoftwareType = "0"; //软件类型: 0=商业/小超市；1=餐饮；2=美容/足疗
            try
            {
                #region 检查所传过来的参数是否合法
                // EncryptStr must equal the pass computed from SerialNo. A mismatch throws before
                // any data is read, and the same check opens every later operation.
                if (!StreamUtil.GetServicePass(SerialNo).Equals(EncryptStr))
                {
                    throw new Exception("非法调用！");
                }
                // The serial record comes through a channel built for the IOSSWCFService contract,
                // not from OSSServ directly. Its first row supplies the dog, dealer, product and
                // version fields inserted below.
                DataSet ds = ChannelService.BuilderService<IOSSWCFService>().GetSerialInfo(SerialNo);

                // A serial with no tables, or with an empty first table, goes to the else branch
                // and throws.
                if (ds != null && ds.Tables != null && ds.Tables.Count > 0 
                    && ds.Tables[0].Rows != null && ds.Tables[0].Rows.Count > 0)
                {
                    // Three switches run in order, on the upper-cased first one, two and three
                    // characters, and later switches overwrite or reject what earlier ones set.
                    // For example, "C6..." skips the catering branch here, and the two-character
                    // switch then sets its name and type "1". "CWD..." also skips here and is
                    // rejected by the three-character switch.
                    switch (BaseUtil.VarToStr(SerialNo.Substring(0, 1)).ToUpper())
                    {
                        case "A":
                            ProductName = "御商";
                            break;
                        case "S":
                            // Substring(0, 3) throws ArgumentOutOfRangeException for a serial
                            // shorter than three characters; that exception is logged and rethrown
                            // like any other. "SJB" serials get their name later, in the
                            // three-character switch.
                            if (BaseUtil.VarToStr(SerialNo.Substring(0, 3)).ToUpper() != "SJB")
                            {
                                ProductName = "瑞通";
                            }
                            break;
                        case "P":
                            // "PFW" serials pass through here unnamed; the three-character switch
                            // rejects them.
                            if (BaseUtil.VarToStr(SerialNo.Substring(0, 3)).ToUpper() != "PFW")
                            {
                                ProductName = "启谋";
                            }
                            break;
                        case "Z":
                            ProductName = "专卖";

                            break;
                        case "T":
                            ProductName = "旅游超市";

                            break;
                        case "H":
                            ProductName = "4GPOS";
                            // Rejected prefixes throw right after the name is assigned, so that
                            // name is never stored or returned.
                            throw new Exception("目前老板通不支持4GPOS！");
                        case "F":
                            ProductName = "服装";

                            break;
                        case "Y":
                            ProductName = "医药";
                            throw new Exception("目前老板通不支持医药！");
                        case "B":
                            ProductName = "烘焙";

                            break;
                        case "W":
                            ProductName = "智赢";

                            break;
                        case "C":
                            if (BaseUtil.VarToStr(SerialNo.Substring(0, 3)).ToUpper() != "CWD"
                                && BaseUtil.VarToStr(SerialNo.Substring(0, 2)).ToUpper() != "C6")
                            {
                                ProductName = "餐饮";
                                SoftwareType = "1";
                            }

                            break;
                        default:
                            // In this branch a serial passes only if a later switch recognises its
                            // prefix; any other first letter not handled above is rejected.
                            if (BaseUtil.VarToStr(SerialNo.Substring(0, 3)).ToUpper() == "MYD"
                                || BaseUtil.VarToStr(SerialNo.Substring(0, 3)).ToUpper() == "WEB"
                                || BaseUtil.VarToStr(SerialNo.Substring(0, 3)).ToUpper() == "MFD"
                                || BaseUtil.VarToStr(SerialNo.Substring(0, 3)).ToUpper() == "SJB"
                                || BaseUtil.VarToStr(SerialNo.Substring(0, 2)).ToUpper() == "QM"
                                || BaseUtil.VarToStr(SerialNo.Substring(0, 2)).ToUpper() == "C6")
                            {

                            }
                            else
                            {
                                throw new Exception("目前老板通不支持此产品！");
                            }

                            break;
                    }

                    // Runs for every serial that survived the first switch. "QM" and "C6" serials
                    // get their names only here.
                    switch (BaseUtil.VarToStr(SerialNo.Substring(0, 2)).ToUpper())
                    {
                        case "QM":
                            ProductName = "启谋";

                            break;
                        case "C6":
                            ProductName = "快师傅";
                            SoftwareType = "1";
                            break;
                    }

                    // The final prefix pass names "MYD", "MFD", "SJB" and "WEB" serials, and it
                    // rejects "PFW" and "CWD" ones even though the first switch let them through.
                    switch (BaseUtil.VarToStr(SerialNo.Substring(0, 3)).ToUpper())
                    {
                        case "PFW":
                            ProductName = "批发王";
                            throw new Exception("目前老板通不支持批发王！");
                        case "MYD":
                            ProductName = "母婴";

                            break;
                        case "CWD":
                            ProductName = "宠物店";
                            throw new Exception("目前老板通不支持宠物店！");
                        case "MFD":
                            ProductName = "美容_桑拿_足浴";

                            break;
                        case "SJB":
                            ProductName = "手机数码";

                            break;
                        case "WEB":
                            ProductName = "webpos";

                            break;
                    }

                    DataTable dt = ds.Tables[0];

                    // Only the first row of the first table is read. The creator and valid flag
                    // are fixed values, the serial becomes the customer Id, and an empty
                    // version_no is stored as "10.0".
                    OSSServ.InsertCustomer(new CustomerEntity()
                    {
                        CreateDate = DateTime.Now,
                        CreateOper = "9001",
                        DogId = BaseUtil.VarToStr(ds.Tables[0].Rows[0]["dog_id"]),
                        OrganId = BaseUtil.VarToStr(ds.Tables[0].Rows[0]["dealer_no"]),
                        SoftwareId = BaseUtil.VarToStr(ds.Tables[0].Rows[0]["product_no"]),
                        ValidFlag = "1",
                        VersionNo = BaseUtil.VarToStr(ds.Tables[0].Rows[0]["version_no"]) ==""?"10.0": BaseUtil.VarToStr(ds.Tables[0].Rows[0]["version_no"]),
                        Name = CustomerName,
                        Id = SerialNo,
                        Memo = "终端客户自动产生",
                        ProductName = ProductName,
                        ProductId = ProductId,
                        ServerSideVersion = ServerSideVersion,
                        SoftwareType = SoftwareType
                    });
                }
                else
                {
                    throw new Exception("请检查该数据库对应的科脉软件序列号是否合法！");
                }
                #endregion
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

            // The product name is returned only after the insert completes; every rejection path
            // throws instead.
            return ProductName;
        }

        /// <summary>
        /// 插入用户
        /// </summary>
        public void InsertUser(List<UserEntity> List, string ProductId, string SerialNo, string EncryptStr)
        {
            try
            {
                #region 检查所传过来的参数是否合法
                if (!StreamUtil.GetServicePass(SerialNo).Equals(EncryptStr))
                {
                    throw new Exception("非法调用！");
                }
                #endregion

                // The ProductId goes along with the list; SerialNo is not passed on and serves
                // only the pass check.
                OSSServ.InsertUser(List, ProductId);//一次性插用户进数据库

            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 根据终端客户的产品ID查其对应的用户列表信息和用户权限信息
        /// </summary>
        /// <param name="ProductId"></param>
        /// <param name="SerialNo"></param>
        /// <param name="EncryptStr"></param>
        /// <returns></returns>
        public List<UserEntity> GetUsers(string ProductId, string SerialNo, string EncryptStr)
        {
            List<UserEntity> userList = new List<UserEntity>();
            List<UserFuncEntity> userFuncList = new List<UserFuncEntity>();
            try
            {
                #region 检查所传过来的参数是否合法
                if (!StreamUtil.GetServicePass(SerialNo).Equals(EncryptStr))
                {
                    throw new Exception("非法调用！");
                }
                #endregion

                // Two tables are expected: users first, then their function rights.
                DataSet ds = OSSServ.GetUsers(ProductId, SerialNo);

                // Any other table count returns the empty list without an error.
                if (ds != null && ds.Tables != null && ds.Tables.Count == 2)
                {
                    userList = XmlSendResult.ToEntityList<UserEntity>(ds.Tables[0]);
                    userFuncList = XmlSendResult.ToEntityList<UserFuncEntity>(ds.Tables[1]);
                    foreach (var item in userList)
                    {
                        // Rights are attached by comparing user Id with UserId as strings, and a
                        // user with no matching rows gets an empty list. Each lookup scans every
                        // right, so the cost grows with users times rights.
                        item.UserFuncs = userFuncList.FindAll(p => BaseUtil.VarToStr(item.Id) == BaseUtil.VarToStr(p.UserId));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return userList;
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="entity"></param>
        public void DeleteUser(UserEntity entity, string SerialNo, string EncryptStr)
        {
            try
            {
                #region 检查所传过来的参数是否合法
                if (!StreamUtil.GetServicePass(SerialNo).Equals(EncryptStr))
                {
                    throw new Exception("非法调用！");
                }
                #endregion

                // Only the entity is passed on; SerialNo and EncryptStr are used for the check
                // alone.
                OSSServ.DeleteUser(entity);//删用户进数据库

            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 插入POS版本号信息
        /// </summary>
        public void InsertCustomerVersion(string ProductId, string SerialNo, string ServerSideVersion, string EncryptStr)
        {
            try
            {
                #region 检查所传过来的参数是否合法
                if (!StreamUtil.GetServicePass(SerialNo).Equals(EncryptStr))
                {
                    throw new Exception("非法调用！");
                }
                #endregion

                // After the check, the three values are passed on unchanged.
                OSSServ.InsertCustomerVersion(ProductId, SerialNo, ServerSideVersion);//插POS版本号信息进数据库
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 保存企业信息
        /// </summary>
        public void InsertEntInfoEntity(string ProductId, string SerialNo, string HostName, string EntName, string EntAddr, string EntLinkMan, string Mobile, string EncryptStr)
        {
            try
            {
                #region 检查所传过来的参数是否合法
                if (!StreamUtil.GetServicePass(SerialNo).Equals(EncryptStr))
                {
                    throw new Exception("非法调用！");
                }
                #endregion

                // The company fields go to the business layer exactly as received; only the serial
                // and pass pair is checked.
                OSSServ.InsertEntInfoEntity(ProductId, SerialNo, HostName, EntName, EntAddr, EntLinkMan, Mobile);

            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 修改手机号码
        /// </summary>
        /// <param name="entity"></param>
        public void ChangeMobile(UserEntity entity, string SerialNo, string EncryptStr)
        {
            try
            {
                #region 检查所传过来的参数是否合法
                if (!StreamUtil.GetServicePass(SerialNo).Equals(EncryptStr))
                {
                    throw new Exception("非法调用！");
                }
                #endregion
                // As with the other user operations, only the entity reaches OSSServ.
                OSSServ.ChangeMobile(entity);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 获取用户职位
        /// </summary>
        /// <returns></returns>
        public List<JobEntity> GetJobs(string SerialNo, string EncryptStr)
        {
            List<JobEntity> list = new List<JobEntity>();

            try
            {
                #region 检查所传过来的参数是否合法
                if (!StreamUtil.GetServicePass(SerialNo).Equals(EncryptStr))
                {
                    throw new Exception("非法调用！");
                }
                #endregion

                // GetJobs takes no serial or product, so every caller that passes the check gets
                // the same job list.
                DataTable dt = OSSServ.GetJobs();
                // A null table yields an empty list rather than null.
                if (dt != null)
                {
                    list = XmlSendResult.ToEntityList<JobEntity>(dt);
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

            return list;
        }

        /// <summary>
        /// 禁用用户
        /// </summary>
        /// <param name="entity"></param>
        public void StopUser(UserEntity entity, string SerialNo, string EncryptStr)
        {
            try
            {
                #region 检查所传过来的参数是否合法
                if (!StreamUtil.GetServicePass(SerialNo).Equals(EncryptStr))
                {
                    throw new Exception("非法调用！");
                }
                #endregion

                // The serial and pass are not forwarded; the entity alone identifies the user.
                OSSServ.StopUser(entity);//禁用用户进数据库

            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 重置密码
        /// </summary>
        /// <param name="entity"></param>
        public void ResetPasswrod(UserEntity entity, string SerialNo, string EncryptStr)
        {
            // This public method implements IOSSWCFService, so its name must match that contract
            // and cannot be respelled here alone.
            try
            {
                #region 检查所传过来的参数是否合法
                if (!StreamUtil.GetServicePass(SerialNo).Equals(EncryptStr))
                {
                    throw new Exception("非法调用！");
                }
                #endregion

                OSSServ.ResetPassword(entity);//重置用户密码

            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }


    }
}
